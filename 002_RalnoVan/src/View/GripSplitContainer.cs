using System.Drawing;
using System.Windows.Forms;

namespace RalnoVan.View
{
    /// <summary>
    /// Split container that draws a grip in the middle of its splitter.
    /// </summary>
    public sealed class GripSplitContainer : SplitContainer
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Image grip = Orientation == Orientation.Horizontal ? Properties.Resources.longGripOff : Properties.Resources.gripOff;
            Rectangle r = SplitterRectangle;
            e.Graphics.DrawImageUnscaled(grip, r.Left + (r.Width - grip.Width) / 2, r.Top + (r.Height - grip.Height) / 2);
        }
    }
}
