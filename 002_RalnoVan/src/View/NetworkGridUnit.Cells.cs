using System.Drawing;
using System.Windows.Forms;
using RalnoVan.Model.WiFi;
using RalnoVan.Properties;

namespace RalnoVan.View
{
    public sealed partial class NetworkGridUnit
    {
        /// <summary>
        /// A click on a row's graph check box turns graphing of that network on or off, keeps
        /// Settings.CheckedWifi in step and tells the graphs.
        /// </summary>
        private void CellContent_Click(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != graphColumn.Index)
                return;
            var ap = dataGridView.Rows[e.RowIndex].DataBoundItem as AccessPoint;
            if (ap == null)
                return;
            ap.Graph = !ap.Graph;
            if (ap.Graph)
                Settings.Default.CheckedWifi.Add(ap.MacAddress.MyValue);
            else
                Settings.Default.CheckedWifi.Remove(ap.MacAddress.MyValue);
            dataGridView.InvalidateCell(e.ColumnIndex, e.RowIndex);
            InvokeApCheckedEvent(ap);
        }

        /// <summary>
        /// Paints the graph check box in the network's colour: an outline, filled with a tick
        /// when the network is graphed.
        /// </summary>
        private void DrawGraphCell(DataGridViewCellPaintingEventArgs e)
        {
            var ap = dataGridView.Rows[e.RowIndex].DataBoundItem as AccessPoint;
            if (ap == null)
                return;
            e.PaintBackground(e.ClipBounds, true);
            var box = new Rectangle(e.CellBounds.X + (e.CellBounds.Width - 12) / 2,
                                    e.CellBounds.Y + (e.CellBounds.Height - 12) / 2, 12, 12);
            using (var brush = new SolidBrush(ap.MyColor))
            using (var pen = new Pen(ap.MyColor))
            {
                if (ap.Graph)
                {
                    e.Graphics.FillRectangle(brush, box);
                    using (var tick = new Pen(Color.Black, 2))
                        e.Graphics.DrawLines(tick, new[] { new Point(box.X + 2, box.Y + 6), new Point(box.X + 5, box.Y + 9), new Point(box.X + 10, box.Y + 3) });
                }
                e.Graphics.DrawRectangle(pen, box);
            }
            e.Handled = true;
        }
    }
}
