/*
 * Shows a waterfall whose vertical axis is time: the newest sweep time sits at the graph top and
 * the oldest at the bottom. On top of it, the view draws the player's data window as two draggable
 * lines and shades the area outside them. It also shows a density popup bitmap for the time under
 * the mouse, and can draw a gray power bar to the right of the graph. Each paint runs
 * CalculateDataWindowPosition, which stores the line positions in _headY and _tailY. The mouse
 * handlers hit-test against those stored values, so they act on whatever was last painted.
 */
namespace RalnoVan.View
{
    using RalnoVan.Controller;
    using RalnoVan.Model;
    using RalnoVan.Properties;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// View for a DataWindow
    /// </summary>
    public sealed class PlaybackWaterfallView : WaterfallView
    {
        private const int PowerBarWidth = 10;
        private const int MyPopupSpacing = 18;
        /// <summary>
        /// Pixel offsets of the tail and head lines, measured from the graph top rather than the
        /// control top. They are recomputed on each overlay paint, and the mouse handlers read the
        /// values left by the last paint.
        /// </summary>
        private float _tailY = 0;
        private float _headY = 0;
        private bool _draggingTail = false;
        private bool _draggingHead = false;
        private Point _mousePos = Point.Empty;
        /// <summary>
        /// The popup rectangle is reused for every popup; its size is set by CalculatePopupRect and
        /// its Y by DrawPopup.
        /// </summary>
        private Rectangle _popupRect;
        private Color m_DataWindowOutlineColor;
        private bool m_DisplayPowerBar;
        private DensityPopupCollection m_MyDensityPopupCollection;

        public PlaybackWaterfallView()
            : base(false)
        {
            MyDensityPopupCollection = new DensityPopupCollection();
            // This starting rectangle (10% inset, 80% width, 75 high) is replaced by
            // CalculatePopupRect before any popup is drawn.
            _popupRect = new Rectangle(MyGraphRect.Left + (int)(MyGraphRect.Width * .1), MyGraphRect.Top, (int)(MyGraphRect.Width * .8f), 75);
        }

        [Description("Color of lines marking top and bottom of DataWindow")]
        [Category("Appearance")]
        public Color DataWindowOutlineColor
        {
            get
            {
                return this.m_DataWindowOutlineColor;
            }
            set
            {
                this.m_DataWindowOutlineColor = value;
            }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public bool DisplayPowerBar
        {
            get
            {
                return this.m_DisplayPowerBar;
            }
            set
            {
                this.m_DisplayPowerBar = value;
            }
        }

        public DensityPopupCollection MyDensityPopupCollection
        {
            get
            {
                return this.m_MyDensityPopupCollection;
            }
            set
            {
                this.m_MyDensityPopupCollection = value;
            }
        }

        private bool IsDesignerHosted
        {
            get
            {
                return IsControlDesignerHosted(this);
            }
        }

        /// <summary>
        /// Walks up the parent chain and returns true as soon as any control's Site reports
        /// DesignMode. It returns false once the chain runs past the top-level control to null.
        /// </summary>
        public bool IsControlDesignerHosted(Control ctrl)
        {
            if (ctrl == null)
                return false;
            if(ctrl.Site!=null)
            {
                if (ctrl.Site.DesignMode)
                    return true;
                else
                    return (IsControlDesignerHosted(ctrl.Parent));
            }
            else
                return (IsControlDesignerHosted(ctrl.Parent));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // In AutoMode neither line can be grabbed, because the whole handler returns here.
            if (DataPlayer.Instance.MyDataWindow.AutoMode) return;
            // The hit band runs from 3 px above to 6 px below the stored line. The tail is tested
            // first, so where the two bands overlap, the tail wins.
            if (e.Location.X > MyGraphRect.Left + 4 && e.Location.X < MyGraphRect.Right && e.Location.Y >= _tailY - 3 && e.Location.Y <= _tailY + 6)
            {
                _draggingTail = true;
                this.Invalidate();
            }
            else if (e.Location.X > MyGraphRect.Left + 4 && e.Location.X < MyGraphRect.Right && e.Location.Y >= _headY - 3 && e.Location.Y <= _headY + 6)
            {
                _draggingHead = true;
                this.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_draggingTail)
            {
                // The drop point sets a new tail time but keeps the current head. The window must
                // stay at least 10 s wide. Example: head at 12:00:30 and a drop at 12:00:25 gives
                // a clamped tail of 12:00:20 and a time span of 10 s.
                DateTime newTailTime = TimeFromPosition(e.Location.Y, MyGraphRect);
                DateTime headTime = DataPlayer.Instance.MyDataWindow.MyHeadTime;
                // if the DataWindow is too narrow, don't allow it to shrink
                if (newTailTime > headTime.AddSeconds(-10))
                    newTailTime = headTime.AddSeconds(-10);
                TimeSpan newTimeSpan = headTime - newTailTime;
                DataPlayer.Instance.SetTimeSpan(newTimeSpan);
            }
            if (_draggingHead)
            {
                // Moving the head keeps the old tail, and the new head is clamped to at least 10 s
                // after it.
                DateTime newHeadTime = TimeFromPosition(e.Location.Y, MyGraphRect);
                DateTime oldTailTime = DataPlayer.Instance.MyDataWindow.MyTailTime;
                // if the DataWindow is too narrow, don't allow it to shrink
                if (newHeadTime < oldTailTime.AddSeconds(10))
                    newHeadTime = oldTailTime.AddSeconds(10);
                DataPlayer.Instance.MoveHead(newHeadTime, false);
            }

            // Both flags are cleared on every mouse-up, including one that did not end a drag.
            _draggingTail = false;
            _draggingHead = false;
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // An empty _mousePos hides the popup, and leaving the control cancels any drag in
            // progress.
            _mousePos = Point.Empty;
            _draggingTail = false;
            _draggingHead = false;
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Cursor cursor = Cursors.Default;
            // Tracking covers the graph plus a 3 px margin above and below; outside it, _mousePos
            // is cleared so no popup is drawn.
            if (e.Location.X > MyGraphRect.Left + 4 && e.Location.X < MyGraphRect.Right && e.Location.Y > MyGraphRect.Top - 3 && e.Location.Y < MyGraphRect.Bottom + 3)
            {
                _mousePos = e.Location;
                // Because && binds tighter than ||, the AutoMode test applies only to the tail
                // band. The head band shows the split cursor in any mode.
                if (e.Location.Y >= _tailY - 3 && e.Location.Y <= _tailY + 6 && !DataPlayer.Instance.MyDataWindow.AutoMode ||
                    e.Location.Y >= _headY - 3 && e.Location.Y <= _headY + 6)
                    cursor = Cursors.HSplit;
                if (_draggingTail || _draggingHead)
                    this.Invalidate();
            }
            else _mousePos = Point.Empty;

            this.Cursor = cursor;

            // Resets WinForms hover tracking so MouseHover fires again at the new position, which
            // lets the popup follow the pointer.
            this.ResetMouseEventArgs();
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            if (_mousePos != Point.Empty)
                this.Invalidate();
        }

        private void CalculatePopupRect()
        {
            // The popup is inset by MyPopupSpacing on each side (2 × 18 = 36) and is 50 high; its
            // Y is chosen later, per popup.
            _popupRect = new Rectangle(MyGraphRect.Left + MyPopupSpacing, MyGraphRect.Top, MyGraphRect.Width - 36, 50);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // The accepted area reaches to 4 px from the control's right edge, so it extends past
            // the graph into the power bar strip.
            if (e.Location.X > MyGraphRect.Left && e.Location.X < this.Width - 4 && e.Location.Y > MyGraphRect.Top && e.Location.Y < MyGraphRect.Bottom)
            {
                DataPlayer.Instance.MoveHead(TimeFromPosition(e.Y, MyGraphRect));
            }
        }

        #region Overrides

        protected override Rectangle CalculateGraphRect(Graphics g, int width, int height, bool onScreen)
        {
            // The left margin fits a time label: its width is measured on a sample string, and 4
            // px are added. Example: a padding of 5 on every side, a 40 px label and a 300 px
            // width give left 49 and right 5 + 10 + 5 = 20 when the bar is shown, so the graph is
            // 300 − 49 − 20 = 231 wide.
            float graphLeftPadding = Padding.Left + g.MeasureString(TimeToReallyShortTimeString(DateTime.MinValue), Font).Width + 4,
                  graphBottomPadding = Padding.Bottom,
                  graphRightPadding = Padding.Right;
            if (DisplayPowerBar)
                graphRightPadding += PowerBarWidth + Padding.Right;

            Rectangle graphRect = new Rectangle((int)graphLeftPadding, Padding.Top,
                width - (int)graphLeftPadding - (int)graphRightPadding, height - Padding.Top - (int)graphBottomPadding);

            return graphRect;
        }

        protected override void Draw(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            base.Draw(g, graphRect, scheme);

            // The popup is suppressed while a line is being dragged, so it does not cover the drag
            // feedback.
            if (_mousePos != Point.Empty && !_draggingTail && !_draggingHead)
                DrawPopup(g, graphRect, scheme);
        }

        private void DrawPopup(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            if (MyDensityPopupCollection == null)
                return;

            // Looks up the popup covering the time under the mouse; if no popup covers that time,
            // nothing is drawn.
            DensityPopup p = MyDensityPopupCollection.GetPopupAt(TimeFromPosition(_mousePos.Y, graphRect));
            if (p != null)
            {
                CalculatePopupRect();

                int headY = (int)PositionFromTime(p.MyHeadTime, graphRect);
                int tailY = (int)PositionFromTime(p.MyTailTime, graphRect);
                // Nothing is drawn when either edge of the popup's time span falls between the
                // stored head and tail lines.
                if (headY <= this._tailY && headY >= this._headY ||
                    tailY <= this._tailY && tailY >= this._headY)
                    return;

                SolidBrush brush = new SolidBrush(Color.Black);
                Pen thin = new Pen(Color.Red);
                // Draws a red bracket around the popup's time span: solid verticals at both graph
                // edges and dashed horizontals at its head and tail.
                g.DrawLine(thin, graphRect.Left - 1, tailY, graphRect.Left - 1, headY);
                g.DrawLine(thin, graphRect.Right, tailY, graphRect.Right, headY);
                thin.Width = 2;
                thin.DashStyle = DashStyle.Dash;
                g.DrawLine(thin, graphRect.Left - 1, tailY, graphRect.Right + 1, tailY);
                g.DrawLine(thin, graphRect.Left - 1, headY + 1, graphRect.Right + 1, headY + 1);
                thin.Color = Color.DarkGray;
                thin.DashStyle = DashStyle.Solid;

                // The bitmap goes above the head line when it fits, otherwise below the tail line.
                // Example: headY 100 gives 100 − 50 − 18 = 32 > 0, so the popup's Y is 31. With
                // headY 60 the result is −8, so the popup goes below the tail.
                if (headY - _popupRect.Height - MyPopupSpacing > 0)
                {
                    _popupRect.Y = headY - _popupRect.Height - MyPopupSpacing - 1;
                    g.FillRectangle(brush, _popupRect.Left, _popupRect.Top, _popupRect.Width, _popupRect.Height);
                    g.DrawImage(p.Bitmap, _popupRect);
                    g.DrawRectangle(thin, _popupRect.Left - 1, _popupRect.Top, _popupRect.Width + 1, _popupRect.Height);
                    thin.Width = 1;
                    int y = headY - 2;
                    // Diagonal leaders run from the graph corners at the head line to the popup's
                    // lower corners, each rising 18 px over 18 px.
                    g.DrawLine(thin, graphRect.Left, y, graphRect.Left + MyPopupSpacing, y - MyPopupSpacing);
                    g.DrawLine(thin, graphRect.Right - 1, y, graphRect.Right - 1 - MyPopupSpacing, y - MyPopupSpacing);
                }
                else
                {
                    _popupRect.Y = tailY + MyPopupSpacing + 2;
                    g.FillRectangle(brush, _popupRect.Left, _popupRect.Top, _popupRect.Width, _popupRect.Height);
                    g.DrawImage(p.Bitmap, _popupRect);
                    g.DrawRectangle(thin, _popupRect.Left - 1, _popupRect.Top, _popupRect.Width + 1, _popupRect.Height);
                    thin.Width = 1;
                    int y = tailY + 2;
                    // The same leaders mirrored downward, from the tail line to the popup's upper
                    // corners.
                    g.DrawLine(thin, graphRect.Left, y, graphRect.Left + MyPopupSpacing, y + MyPopupSpacing);
                    g.DrawLine(thin, graphRect.Right - 1, y, graphRect.Right - 1 - MyPopupSpacing, y + MyPopupSpacing);
                }
                brush.Dispose();
                thin.Dispose();
            }
        }

        protected override void DrawConfigOverlays(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            // Overlays are painted only at runtime; in the designer, neither the time lines nor
            // the power bar are drawn.
            if (IsDesignerHosted == false)
            {
                DrawTimeOverlays(g, graphRect, scheme);
                if (DisplayPowerBar) DrawPowerBar(g, graphRect, scheme);
            }
        }

        private void DrawTimeOverlays(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            if (IncomingSweepCollection.Instance.IsInitialized)
            {
                // The line positions must be refreshed before drawing, and the mouse handlers
                // later hit-test against these new values.
                CalculateDataWindowPosition(graphRect);
                Pen outline = new Pen(scheme.PlayColor, 2);
                // Translucent gray (alpha 150) shades the parts of the graph outside the data
                // window.
                SolidBrush fill = new SolidBrush(Color.FromArgb(150, 100, 100, 100));
                Image grip = RalnoVan.Properties.Resources.longGripOn;
                // The PlayColor given to the pen is replaced at once, so DataWindowOutlineColor is
                // the colour the lines use.
                outline.Color = DataWindowOutlineColor;

                if (_draggingTail)
                {
                    // While dragging, the shading and a dotted line follow the mouse instead of
                    // the stored tail position.
                    if (_mousePos.Y < graphRect.Height)
                        g.FillRectangle(fill, graphRect.Left, graphRect.Top + _mousePos.Y, graphRect.Width, graphRect.Height - _mousePos.Y);
                    outline.DashStyle = DashStyle.Dot;
                    // Lines are shifted up by half the pen width so the 2 px stroke ends on the
                    // line's position rather than straddling it.
                    g.DrawLine(outline, graphRect.Left, graphRect.Top + _mousePos.Y - (outline.Width / 2), graphRect.Right, graphRect.Top + _mousePos.Y - (outline.Width / 2));
                    outline.DashStyle = DashStyle.Solid;
                    g.DrawImageUnscaled(grip, graphRect.Left + (graphRect.Width - grip.Width) / 2, graphRect.Top + _mousePos.Y - grip.Height / 2);
                }
                else
                {
                    if (_tailY < graphRect.Height)
                        g.FillRectangle(fill, graphRect.Left, graphRect.Top + _tailY, graphRect.Width, graphRect.Height - _tailY);

                    // In AutoMode the tail line takes the border colour and gets no grip, matching
                    // the fact that it cannot be dragged.
                    if (DataPlayer.Instance.MyDataWindow.AutoMode)
                        outline.Color = scheme.GraphBorderColor;

                    g.DrawLine(outline, graphRect.Left, graphRect.Top + _tailY - (outline.Width / 2), graphRect.Right, graphRect.Top + _tailY - (outline.Width / 2));
                    if (DataPlayer.Instance.MyDataWindow.AutoMode == false)
                    {
                        grip = RalnoVan.Properties.Resources.longGripOff;
                        g.DrawImageUnscaled(grip, graphRect.Left + (graphRect.Width - grip.Width) / 2, (int)(graphRect.Top + _tailY - grip.Height / 2));
                    }
                }

                if (_draggingHead)
                {
                    if (_mousePos.Y > 0)
                        g.FillRectangle(fill, graphRect.Left, graphRect.Top, graphRect.Width, _mousePos.Y);
                    outline.DashStyle = DashStyle.Dot;
                    g.DrawLine(outline, graphRect.Left, graphRect.Top + _mousePos.Y - (outline.Width / 2), graphRect.Right, graphRect.Top + _mousePos.Y - (outline.Width / 2));
                    outline.DashStyle = DashStyle.Solid;
                    // The grip here is whatever image the tail branch left in the variable:
                    // longGripOn unless the tail branch switched it to longGripOff.
                    g.DrawImageUnscaled(grip, graphRect.Left + (graphRect.Width - grip.Width) / 2, graphRect.Top + _mousePos.Y - grip.Height / 2);
                }
                else
                {
                    if (_headY > 0)
                        g.FillRectangle(fill, graphRect.Left, graphRect.Top, graphRect.Width, _headY);

                    g.DrawLine(outline, graphRect.Left, graphRect.Top + _headY, graphRect.Right, graphRect.Top + _headY);
                    grip = RalnoVan.Properties.Resources.longGripOff;
                    g.DrawImageUnscaled(grip, graphRect.Left + (graphRect.Width - grip.Width) / 2, (int)(graphRect.Top + _headY - grip.Height / 2));
                }
            }
        }

        private void DrawPowerBar(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            SolidBrush brush = new SolidBrush(Color.White);
            var borderpen = new Pen(scheme.GraphBorderColor);
            // The bar sits in the strip that CalculateGraphRect reserves to the right of the
            // graph.
            int left = graphRect.Right + Padding.Right;

            if (MyDensityPopupCollection != null && MyDensityPopupCollection.Count > 0)
            {
                // The noise floor is refreshed from the device model on each paint and is the base
                // of the gray scale.
                MyNoiseFloor = IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi;
                // The bar's filled height ends at the head time of the last popup. That height is
                // split equally among the popups. Example: 120 px and 4 popups give 30 px segments
                // stacked down from the top.
                float fullHeight = PositionFromTime( MyDensityPopupCollection[MyDensityPopupCollection.Count - 1].MyHeadTime, graphRect) - graphRect.Top;
                float popupHeight = fullHeight / MyDensityPopupCollection.Count;
                float p_height = graphRect.Top;
                foreach (DensityPopup p1 in MyDensityPopupCollection)
                {
                    // Average RSSI is mapped to gray over the range from the noise floor to 50
                    // above it.
                    brush.Color = ColorCalculator.GetGrayUsingAlgorithm(p1.MyAverageRssi, MyNoiseFloor, MyNoiseFloor + 50, true);
                    g.FillRectangle(brush, left, (int)p_height, PowerBarWidth, (int)popupHeight);
                    p_height = p_height + popupHeight;
                    g.DrawLine(borderpen, left, (int)p_height - 1, left + PowerBarWidth, (int)p_height - 1);
                }
            }
            // the border is drawn even when no values can be calculated (e.g. because the device is not attached any more)
            g.DrawRectangle(borderpen, left, graphRect.Top - 1, PowerBarWidth, graphRect.Height + 1);
        }

        #endregion Overrides

        #region Metrics

        private DateTime TimeFromPosition(float yPosition, Rectangle graphRect)
        {
            // Converts a y position linearly into time, counting back from the collection's head.
            // Example: Top 10, Height 200, y 110 and a 100 s span give 100 / 200 × 100 s = 50 s,
            // so the result is head − 50 s.
            TimeSpan offset = TimeSpan.FromTicks((long)((yPosition - graphRect.Top) *
                (IncomingSweepCollection.Instance.MyHeadTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks) / graphRect.Height));

            return IncomingSweepCollection.Instance.MyHeadTime - offset;
        }

        private float PositionFromTime(DateTime time, Rectangle graphRect)
        {
            // The inverse of TimeFromPosition, giving an absolute y. The product and division are
            // done in long arithmetic, so the fraction is truncated before Top is added. Example:
            // Height 200, a 100 s span and a time 25 s before head give Top + 50. The collection's
            // head and tail times must differ, or the divisor is zero.
            return (graphRect.Top + graphRect.Height *
                (IncomingSweepCollection.Instance.MyHeadTime.Ticks - time.Ticks) /
                (IncomingSweepCollection.Instance.MyHeadTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks));
        }

        private void CalculateDataWindowPosition(Rectangle graphRect)
        {
            if (IsDesignerHosted == false)
            {
                // If the window head is within 2 s of the newest sweep, the head line is pinned to
                // the top. Otherwise its position is derived from the head time.
                if (IncomingSweepCollection.Instance.MyHeadTime - DataPlayer.Instance.MyDataWindow.MyHeadTime > TimeSpan.FromSeconds(2))//for realtime trackig of visualization
                {
                    float offset = DataPlayer.Instance.MyDataWindow.MyHeadTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks,
                        range = IncomingSweepCollection.Instance.MyHeadTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks;

                    // Example: if the window head is 80 s after the tail of a 100 s range, then
                    // _headY = Height × (1 − 0.8) = 0.2 × Height. When offset or range is not
                    // positive, _headY keeps its previous value.
                    if (offset > 0 && range > 0)
                        _headY = graphRect.Height - ((offset / range) * graphRect.Height);
                }
                else
                    _headY = 0;

                // The window's share of the full time range, converted to pixels. Example: a 25 s
                // span out of 100 s on a 200 px graph gives 50 px.
                float windowSize = (float)DataPlayer.Instance.MyDataWindow.MyTimeSpan.Ticks /
                    (IncomingSweepCollection.Instance.MyHeadTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks) * graphRect.Height;

                // The tail line is the head line plus the window height, clamped to the graph
                // bottom.
                if (_headY + windowSize < graphRect.Height)
                    _tailY = _headY + (int)windowSize;
                else
                    _tailY = graphRect.Height;
            }
        }

        #endregion Metrics
    }
}
