/*
 * Builds a light color scheme with white backgrounds, black axes, border and labels, gray fills
 * and overlay text, and transmitters not drawn white on black.
 */
using System.Drawing;



namespace RalnoVan.View
{
    public sealed class PrintColorScheme : ColorScheme
    {
        public PrintColorScheme()
        {
            base.BackColor = Color.White;
            base.GraphBackColor = Color.White;
            base.GraphBorderColor = Color.Black;
            base.OverlayFillColor = Color.White;
            base.OverlayTextColor = Color.FromArgb(100, 100, 100);
            base.XAxisColor = Color.Black;
            // These two copy XAxisColor, so they must come after it is set above.
            base.YAxisColor = XAxisColor;
            base.LabelForeColor = XAxisColor;
            base.MaxLineColor = Color.FromArgb(200,200, 200);
            base.ConfigFillColor = Color.FromArgb(240, 240, 240);
            base.TransmittersWhiteOnBlack = false;
        }
    }


}
