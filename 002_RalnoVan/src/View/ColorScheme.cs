using System.Drawing;

namespace RalnoVan.View
{
    /// <summary>
    /// The colours the charts and tables draw with. The defaults are the on-screen scheme, light
    /// on black; PrintColorScheme overrides them for reports.
    /// </summary>
    public class ColorScheme
    {
        public Color BackColor { get; set; } = Color.FromArgb(10, 10, 10);
        public Color GraphBackColor { get; set; } = Color.Black;
        public Color GraphBorderColor { get; set; } = Color.FromArgb(120, 120, 120);
        public Color OverlayFillColor { get; set; } = Color.FromArgb(200, 20, 20, 20);
        public Color OverlayTextColor { get; set; } = Color.White;
        public Color XAxisColor { get; set; } = Color.FromArgb(204, 204, 204);
        public Color YAxisColor { get; set; } = Color.FromArgb(204, 204, 204);
        public Color LabelForeColor { get; set; } = Color.LimeGreen;
        public Color MaxLineColor { get; set; } = Color.FromArgb(255, 90, 90);
        public Color ConfigFillColor { get; set; } = Color.FromArgb(120, 60, 60, 60);
        public Color ConfigOutlineColor { get; set; } = Color.White;
        public Color DeviceFinderOutlineColor { get; set; } = Color.Yellow;
        public Color GridColor { get; set; } = Color.FromArgb(70, 70, 70);
        public Color TickColor { get; set; } = Color.FromArgb(150, 150, 150);
        public Color TimeSecondsColor { get; set; } = Color.FromArgb(120, 120, 120);
        public Color WatermarkColor { get; set; } = Color.FromArgb(60, 255, 255, 255);
        public Color TableForeColor { get; set; } = Color.LimeGreen;
        public Color PlayColor { get; set; } = Color.LimeGreen;
        public bool TransmittersWhiteOnBlack { get; set; } = true;
    }
}
