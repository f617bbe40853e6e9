/*
 * Paints a legend box that lists each visible TimeCourseLine as a short colored line beside its
 * name, in a given color scheme. OnPaint draws to the screen with the current display scheme and
 * resizes the control to fit the widest name. GetReportImage draws the same legend into a new
 * bitmap without resizing. The caller supplies MyNetworkDataList, which is read on every draw.
 */
#region Using Directives

using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RalnoVan.Model.WiFi;
using static RalnoVan.View.TimeCourseGraph;

#endregion Using Directives

namespace RalnoVan.View
{
    public sealed partial class NetworksLegend
    {
        #region member variables

        /// <summary>
        /// Pixel length of each colored sample line; it also adds to the box width and the control
        /// width.
        /// </summary>
        private const int _myLineWidth = 10;

        /// <summary>
        /// Widest measured name in pixels. It is kept between draws and only ever grows, so the box
        /// does not narrow after a wider name has once been seen.
        /// </summary>
        private float MyLongestStringLength = 0;

        private IEnumerable<TimeCourseLine> _myNetworkDataList;
        #endregion member variables

        #region properties

        private int MyLineWidth
        {
            get { return _myLineWidth; }
        }

        public IEnumerable<TimeCourseLine> MyNetworkDataList
        {
            get { return _myNetworkDataList; }
            set { _myNetworkDataList = value; }
        }

        #endregion properties

        #region constructors

        public NetworksLegend()
        {
            InitializeComponent();

            // Starts empty, so a draw before a list is assigned paints only an empty box.
            MyNetworkDataList = new List<TimeCourseLine>();
        }

        #endregion constructors

        #region event handlers

        /// <summary>
        /// Passes adjustWidth as true, so painting may change Width.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics, ColorSchemes.Instance.MyDisplayScheme, true);
        }       

        #endregion event handlers

        #region member functions

        /// <summary>
        /// Works in two passes over the visible entries: the first measures names to size the box,
        /// and the second draws one line and one name per entry.
        /// </summary>
        private void Draw(Graphics g, ColorScheme scheme, bool adjustWidth)
        {
            g.Clear(scheme.BackColor);

            g.SmoothingMode = SmoothingMode.Default;

            var pen_borders = new Pen(scheme.GraphBorderColor) { DashStyle = DashStyle.Solid };

            // Rows start at y=20 and the box at y=12.
            var y = 20;
            var br_text = new SolidBrush(scheme.ConfigFillColor);

            foreach (var tcl in MyNetworkDataList)
            {
                if (!tcl.MyVisibleFlag) continue;

                //get the name of the ssid and the "calculated" size
                var myStringSize = g.MeasureString(tcl.MyName, Font);
                //add up each ssid to be used for the Y of the box
                y += (int)myStringSize.Height + 5;
                //save the string longest to use it for the X of the box
                if (myStringSize.Width > MyLongestStringLength)
                {
                    MyLongestStringLength = myStringSize.Width;
                }
            }

            // Example: widest name 80 px, three visible rows each measuring 15 px high,
            // Font.Height 13. Then y = 20 + 3*20 = 80, so the box is 80+10+15 = 105 wide and
            // 80-13+5 = 72 high.
            var rec = new Rectangle(0, 12, (int)MyLongestStringLength + MyLineWidth + 15, y - Font.Height + 5);
            g.FillRectangle(br_text, rec);
            g.DrawRectangle(pen_borders, rec);

            //reset y for the following loop
            y = 20;
            //pen represents the line color
            pen_borders.Width = 2;
            //brush represents the text color
            br_text.Color = scheme.LabelForeColor;

            //see other loop for doc
            foreach (var tcl in MyNetworkDataList)
            {
                if (!tcl.MyVisibleFlag) continue;

                pen_borders.Color = tcl.MyColor;

                // The sample line runs from x=5 to MyLineWidth at half the font height below the
                // row top, and the name starts at MyLineWidth+5.
                g.DrawLine(pen_borders, 5, y + (int)(Font.Height * 0.5), MyLineWidth, y + (int)(Font.Height * 0.5));
                g.DrawString(tcl.MyName, Font, br_text, MyLineWidth + 5, y);

                // Rows advance by Font.Height + 5, whereas the box height was built from measured
                // string heights.
                y += Font.Height + 5;
            }
            pen_borders.Dispose();
            br_text.Dispose();

            //adjust the width of this control
            if (adjustWidth && MyLongestStringLength + MyLineWidth + 18 != Width)
            {
                // The control is the widest name plus the line width plus 18, 3 px wider than the
                // box, and is set only when that differs from Width.
                Width = (int)MyLongestStringLength + MyLineWidth + 18;
            }
        }

        /// <summary>
        /// The caller owns the returned bitmap. Width and height only size the bitmap, because the
        /// legend is drawn at fixed positions using this control's Font.
        /// </summary>
        public Image GetReportImage(ColorScheme scheme, int width, int height)
        {
            var image = new Bitmap(width, height);
            var g = System.Drawing.Graphics.FromImage(image);
            g.Clear(scheme.BackColor);

            this.Draw(g, scheme, false);
            g.Dispose();

            return image;
        }

        #endregion member functions
    }
}
