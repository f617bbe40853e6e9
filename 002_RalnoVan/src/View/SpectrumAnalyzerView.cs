/*
 * Renders a spectrum-analyzer graph as a WinForms control and turns mouse drags into frequency
 * selections. OnPaint sizes and caches the plot rectangle, then Draw layers the background,
 * subclass data, grid and axes, the selection shading and the device-finder band, in that order.
 * Dragging across the plot sets ConfigPoint1 and ConfigPoint2. Releasing the mouse opens a menu
 * that either retunes the active device to the selected span (ConfigureHardware) or raises
 * DeviceFinderChangedEvent with sweep reading indices. Axis scaling reads the active device model
 * from IncomingSweepCollection. GetReportImage runs the same Draw path into an off-screen bitmap
 * for reports.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.Properties;
using RalnoVan.Report;

using DrawFloat = System.Single;

namespace RalnoVan.View
{
    public partial class SpectrumAnalyzerView : UserControl, IReportable
    {
        #region data

        // element sizes/spacing
        protected const int MySpacing = 4;

        // user interface data
        protected Point DownPoint = Point.Empty;
        /// <summary>
        /// Ordered left and right edges of the current drag selection, in control pixels.
        /// Point.Empty in either one means no selection (see ConfigIsDisplayed); UpdateConfigPoints
        /// keeps ConfigPoint1 at the smaller X.
        /// </summary>
        protected Point ConfigPoint1;
        protected Point ConfigPoint2;

        // display data
        private Rectangle _myGraphRect = Rectangle.Empty;
        /// <summary>
        /// Raw RSSI index where display clipping starts; MyNoiseFloor's setter keeps it
        /// non-negative, and it indexes the device's RSSI-to-amplitude table in
        /// NoiseFloorAmplitude.
        /// </summary>
        private int _myNoiseFloor;
        private int _myDataCeiling = 256; // this pegs the displayed data. It will effectively clip out all signals stronger than the value.
        public int MyMaxColorRssi = 168; // this value is the point at which the signal will display as red - (very close to the device)

        /// <summary>
        /// Backing field for XAxisStyle; DrawXAxis switches on it to choose frequency ticks, Wi-Fi
        /// channel labels or ZigBee channel labels.
        /// </summary>
        private XAxisStylesEnum _displayContext = XAxisStylesEnum.Frequency;
        [Category("Appearance")]
        private bool _xAxisVisible = true;
        private ContextMenuStrip _rightClickContextMenuStrip;
        private IContainer _components;
        private ToolStripMenuItem _deviceFinderToolStripMenuItem;
        private ToolStripMenuItem _zoomToolStripMenuItem;
        private ContextMenuStrip _xAxisLabelsContextMenuStrip;
        private ToolStripMenuItem _frequencyToolStripMenuItem;
        private ToolStripMenuItem _networkChannelsToolStripMenuItem;
        private ToolStripMenuItem _zigbeeChannelsToolStripMenuItem;
        private ToolStripSeparator _toolStripSeparator1;
        private ToolStripMenuItem _colorByAmplitudeToolStripMenuItem;
        private ToolStripMenuItem _colorByDensityToolStripMenuItem;

        /// <summary>
        /// This is the primary constructor for the view.
        /// </summary>
        /// <param name="showContextMenu"></param>
        public SpectrumAnalyzerView(bool showContextMenu)
        {
            // The menus must exist before the lines below assign or touch them.
            InitializeComponent();

            if (showContextMenu)
            {
                // With showContextMenu set, right-click opens the axis-label and color menu; the
                // zoom/find menu is shown separately from OnMouseUp.
                this.ContextMenuStrip = _xAxisLabelsContextMenuStrip;
            }
            // InitializeComponent hides this item, so every instance re-enables it here.
            _deviceFinderToolStripMenuItem.Visible = true;
        }

        #endregion

        #region public data
        /// <summary>
        /// Sweep reading indices, not MHz, bounding the device-finder band;
        /// DrawDeviceFinderOverlays draws it only when the stop index exceeds the start, so both
        /// left at 0 hide it.
        /// </summary>
        public int DevFinderStartFreq { get; set; }
        public int DevFinderStopFreq { get; set; }
        /// <summary>
        /// Set by DisplayInspector and cleared by HideInspector; this class only stores it.
        /// </summary>
        protected bool DisplayInspectorFlag { get; set; }

        #endregion

        #region protected data
        /// <summary>
        /// Cached plot area in control pixels. Rectangle.Empty signals OnPaint to recompute it,
        /// which OnResize relies on.
        /// </summary>
        protected Rectangle MyGraphRect
        {
            get { return _myGraphRect; }
            set { _myGraphRect = value; }
        }

        /// <summary>
        /// This is the point at which to start clipping (no show in UI) 
        /// the display data, so that the Noise Floor can be set 
        /// high in order to improve readability.
        /// </summary>
        [Browsable(false)]
        public virtual int MyNoiseFloor
        {
            get { return _myNoiseFloor; }
            set 
            {
                // Negative values are silently ignored, so the field keeps its last value; this
                // keeps NoiseFloorAmplitude from indexing the lookup table below zero.
                if (value >= 0)
                {
                    _myNoiseFloor = value;
                }
            }
        }

        /// <summary>
        /// This value sets the point at which to start clipping 
        /// (i.e., 100% for a rectangular channel) the display data.
        /// </summary>
        [Browsable(false)]
        public virtual int MyDataCeiling
        {
            // No range check here; DataCeilingAmplitude indexes the lookup table with this value,
            // so it must stay within that table.
            get { return _myDataCeiling; }
            set { _myDataCeiling = value; }
        }

        #endregion

        #region public properties
        /// <summary>
        /// Setting this property resets the various data structures that assist in 
        /// rendering graphical drawing actions.
        /// </summary>
        [DefaultValue(XAxisStylesEnum.Frequency), Category("Appearance"), Description("X-Axis label types (Wi-Fi, MHz, etc)")]
        public XAxisStylesEnum XAxisStyle
        {
            get { return _displayContext; }
            set 
            {
                // Repaints only on a real change, but the menu check marks below are refreshed on
                // every assignment, even a repeated one.
                if (_displayContext != value)
                {
                    _displayContext = value;
                    Invalidate();
                }
                LoadXAxisLabelButton(_displayContext);
            }
        }

        /// <summary>
        /// Controls whether X-axis labels and titles are drawn and whether on-screen layout
        /// reserves room for them; GetReportImage overwrites it, and the value stays set
        /// afterwards.
        /// </summary>
        public bool XAxisVisible
        {
            get { return _xAxisVisible; }
            set { _xAxisVisible = value; }
        }
        
        /// <summary>
        /// Not read or written elsewhere in this class.
        /// </summary>
        protected Bitmap MyGridBitmap { get; set; }

        /// <summary>
        /// The channels displayed on the X-axis of the 
        /// spectrogram.
        /// </summary>
        [Browsable(false)]
        public Collection<Channel> NetworkChannels { get; set; }

        /// <summary>
        /// The channels displayed on the X-axis of the 
        /// spectrogram.
        /// </summary>
        [Browsable(false)]
        public Collection<Channel> ZigbeeChannels { get; set; }

        #endregion

        #region private properties
        /// <summary>
        /// True only while both edges are set; zoom and find act only in that state, and mouse-move
        /// drag thresholds are skipped once it holds.
        /// </summary>
        private bool ConfigIsDisplayed
        {
            get
            {
                if (ConfigPoint1 != Point.Empty
                        && ConfigPoint2 != Point.Empty)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// Returns the amplitude value of the MyDataCeiling
        /// </summary>
        [Browsable(false)]
        public virtual DrawFloat DataCeilingAmplitude
        {
            get
            {
                // Translates the RSSI ceiling into the amplitude units used for Y-axis ticks;
                // DrawYAxis scales pixels by the span between this and NoiseFloorAmplitude.
                return IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToAmpLookupTable[MyDataCeiling];
            }
        }

        /// <summary>
        /// Returns the amplitude value of the NoiseFloor
        /// </summary>
        [Browsable(false)]
        public virtual DrawFloat NoiseFloorAmplitude
        {
            get
            {
                return IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToAmpLookupTable[MyNoiseFloor];
            }
        }

        /// <summary>
        /// Returns the amplitude value of the Rssi at which the
        /// displayed color becomes red (and then white).
        /// </summary>
        [Browsable(false)]
        public virtual DrawFloat MyMaxColorAmplitude
        {
            get
            {
                return IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToAmpLookupTable[MyMaxColorRssi];
            }
        }

        /// <summary>
        /// Horizontal pixels per MHz of the device's full frequency range. It reads the cached
        /// MyGraphRect, so it follows OnPaint's layout, not a report bitmap's.
        /// </summary>
        [Browsable(false)]
        public float PixelsPerMHz
        {
            get { return MyGraphRect.Width / (IncomingSweepCollection.Instance.MyDeviceModel.MyMaxFrequencyMhz - IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz); }
        }
        #endregion

        /// <summary>
        /// Builds two menus: the right-click menu (Zoom, Find this signal) that OnMouseUp opens
        /// after a drag, and the axis-label/color menu the constructor may attach as the control's
        /// ContextMenuStrip. The ZigBee item is hidden and has no click handler attached.
        /// </summary>
        private void InitializeComponent()
        {
            this._components = new System.ComponentModel.Container();
            this._rightClickContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this._components);
            this._zoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._deviceFinderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._xAxisLabelsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this._components);
            this._frequencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._networkChannelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._zigbeeChannelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._colorByAmplitudeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._colorByDensityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._rightClickContextMenuStrip.SuspendLayout();
            this._xAxisLabelsContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _rightClickContextMenuStrip
            // 
            this._rightClickContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._zoomToolStripMenuItem,
            this._deviceFinderToolStripMenuItem});
            this._rightClickContextMenuStrip.Name = "_rightClickContextMenuStrip";
            this._rightClickContextMenuStrip.Size = new System.Drawing.Size(146, 48);
            // 
            // _zoomToolStripMenuItem
            // 
            this._zoomToolStripMenuItem.Name = "_zoomToolStripMenuItem";
            this._zoomToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this._zoomToolStripMenuItem.Text = "Zoom";
            this._zoomToolStripMenuItem.Click += new System.EventHandler(this.ZoomToolStripMenuItemClick);
            // 
            // _deviceFinderToolStripMenuItem
            // 
            this._deviceFinderToolStripMenuItem.Name = "_deviceFinderToolStripMenuItem";
            this._deviceFinderToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this._deviceFinderToolStripMenuItem.Text = "Find this signal";
            this._deviceFinderToolStripMenuItem.Visible = false;
            this._deviceFinderToolStripMenuItem.Click += new System.EventHandler(this.FindThisSignalToolStripMenuItem_Click);
            // 
            // _xAxisLabelsContextMenuStrip
            // 
            this._xAxisLabelsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._frequencyToolStripMenuItem,
            this._networkChannelsToolStripMenuItem,
            this._zigbeeChannelsToolStripMenuItem,
            this._toolStripSeparator1,
            this._colorByAmplitudeToolStripMenuItem,
            this._colorByDensityToolStripMenuItem});
            this._xAxisLabelsContextMenuStrip.Name = "_xAxisLabelsContextMenuStrip";
            this._xAxisLabelsContextMenuStrip.Size = new System.Drawing.Size(179, 142);
            this._xAxisLabelsContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.XAxisLabelsContextMenuStrip_Opening);
            // 
            // _frequencyToolStripMenuItem
            // 
            this._frequencyToolStripMenuItem.CheckOnClick = true;
            this._frequencyToolStripMenuItem.Name = "_frequencyToolStripMenuItem";
            this._frequencyToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this._frequencyToolStripMenuItem.Text = "Frequency";
            this._frequencyToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // _networkChannelsToolStripMenuItem
            // 
            this._networkChannelsToolStripMenuItem.Name = "_networkChannelsToolStripMenuItem";
            this._networkChannelsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this._networkChannelsToolStripMenuItem.Text = "Wi-Fi Channels";
            this._networkChannelsToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // _zigbeeChannelsToolStripMenuItem
            // 
            this._zigbeeChannelsToolStripMenuItem.Name = "_zigbeeChannelsToolStripMenuItem";
            this._zigbeeChannelsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this._zigbeeChannelsToolStripMenuItem.Text = "ZigBee Channels";
            this._zigbeeChannelsToolStripMenuItem.Visible = false;
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            this._toolStripSeparator1.Size = new System.Drawing.Size(175, 6);
            // 
            // _colorByAmplitudeToolStripMenuItem
            // 
            this._colorByAmplitudeToolStripMenuItem.Checked = true;
            this._colorByAmplitudeToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this._colorByAmplitudeToolStripMenuItem.Name = "_colorByAmplitudeToolStripMenuItem";
            this._colorByAmplitudeToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this._colorByAmplitudeToolStripMenuItem.Text = "Color By Amplitude";
            this._colorByAmplitudeToolStripMenuItem.Click += new System.EventHandler(this.ColorByAmplitudeToolStripMenuItem_Click);
            // 
            // _colorByDensityToolStripMenuItem
            // 
            this._colorByDensityToolStripMenuItem.Name = "_colorByDensityToolStripMenuItem";
            this._colorByDensityToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this._colorByDensityToolStripMenuItem.Text = "Color By Density";
            this._colorByDensityToolStripMenuItem.Click += new System.EventHandler(this.ColorByDensityToolStripMenuItem_Click);
            // 
            // SpectrumAnalyzerView
            //
            this.Name = "SpectrumAnalyzerView";
            this._rightClickContextMenuStrip.ResumeLayout(false);
            this._xAxisLabelsContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region public events
        /// <summary>
        /// Raised by the "Find this signal" item with the selection's start and stop sweep reading
        /// indices.
        /// </summary>
        public event EventHandler<DeviceFinderChangedEventArgs> DeviceFinderChangedEvent;
        /// <summary>
        /// This handler is called when an X-axis label type is picked from the context menu.
        /// </summary>
        public EventHandler<EventArgs> XAxisLabelChangedEvent;

        /// <summary>
        /// The delegate is copied to a local before the null check, and the event then fires with
        /// this view as sender.
        /// </summary>
        private void InvokeDevFinderZoomEvent(int startFreqIndex, int stopFreqIndex)
        {
            EventHandler<DeviceFinderChangedEventArgs> eventLocal = DeviceFinderChangedEvent;
            if (eventLocal != null)
            {
                DeviceFinderChangedEvent(this, new DeviceFinderChangedEventArgs(startFreqIndex, stopFreqIndex));
            }
        }
        #endregion

        #region protected event handlers

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Dragging only counts after a left press inside the plot has recorded DownPoint.
            if (DownPoint == Point.Empty)
            {
                return;
            }
            if (e.Button == MouseButtons.None)
            {
                return;
            }
            // Until a selection exists, horizontal movement of 10 pixels or less is ignored, so a
            // jittery click does not start a selection; once a selection shows, every move updates
            // it.
            if (!ConfigIsDisplayed
                    && Math.Abs(DownPoint.X - e.X) <= 10)
            {
                return;
            }

            // A cursor left of the plot clamps the moving edge to the plot's left side, keeping
            // the selection inside the graph; only X matters, since UpdateConfigPoints orders the
            // points and drawing uses X alone.
            if (e.X < MyGraphRect.Left)
            {
                UpdateConfigPoints(new Point(MyGraphRect.Left, DownPoint.Y), DownPoint);
                return;
            }
            // Same clamp on the right side.
            if (e.X > MyGraphRect.Right)
            {
                UpdateConfigPoints(DownPoint, new Point(MyGraphRect.Right, DownPoint.Y));
                return;
            }
            UpdateConfigPoints(DownPoint, e.Location);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // All mouse selection is inert until a device is active.
            Device device = DeviceManager.Instance.MyActiveDevice;
            if (device == null)
            {
                return;
            }

            switch (e.Button)
            {
                case MouseButtons.Left:
                    {
                        // First left press anchors a drag only if it lands strictly inside the
                        // plot horizontally. A press while an anchor already exists cancels the
                        // drag and selection instead, so clicking again dismisses a finished
                        // selection.
                        if (new Point() == DownPoint)
                        {
                            if (e.X > MyGraphRect.Left
                                    && e.X < MyGraphRect.Right)
                            {
                                DownPoint = e.Location;
                            }
                        }
                        else
                        {
                            DownPoint = Point.Empty;
                            UpdateConfigPoints(Point.Empty, Point.Empty);
                        }

                        break;
                    }
                // Right press always cancels any drag and selection.
                case MouseButtons.Right:
                    {
                        DownPoint = Point.Empty;
                        UpdateConfigPoints(Point.Empty, Point.Empty);

                        break;
                    }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Device device = DeviceManager.Instance.MyActiveDevice;
            if (device == null)
            {
                return;
            }

            // A release with no anchor, or outside the control's bounds, drops the anchor and ends
            // the gesture.
            if (Point.Empty == DownPoint
                    || e.X < 0
                    || e.X > Width
                    || e.Y < 0 || e.Y > Height)
            {
                DownPoint = Point.Empty;
                return;
            }

            // A click without movement, a zero-width selection or a release on or beyond the plot
            // edges shows no menu. The anchor is kept, so the next left press clears it.
            if (DownPoint.X == e.X
                    || ConfigPoint1 == ConfigPoint2
                    || e.X <= MyGraphRect.Left
                    || e.X >= MyGraphRect.Right)
            {
                return;
            }

            // Zoom and Find act on ConfigPoint1 and ConfigPoint2 as they stand while this menu is
            // open.
            _rightClickContextMenuStrip.Show(this, e.Location);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control discards a selection, except while the right-click menu is open;
            // clearing it then would leave the menu items with nothing to act on.
            if (ConfigIsDisplayed
                    && !_rightClickContextMenuStrip.Visible)
            {
                UpdateConfigPoints(Point.Empty, Point.Empty);
                DownPoint = Point.Empty;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// This base version ignores all four coordinates and only sets DisplayInspectorFlag.
        /// </summary>
        public virtual void DisplayInspector(int mouseX, int mouseY, int tipX, int tipY)
        {
            DisplayInspectorFlag = true;
        }

        /// <summary>
        /// This method sets the points demarcating the configuration points on the current 
        /// view.
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        public virtual void UpdateConfigPoints(Point point1, Point point2)
        {
            // Orders the points by X so ConfigPoint1 is always the left edge; on equal X, point2
            // becomes ConfigPoint1. DrawConfigOverlays and the menu handlers depend on this order.
            if (point1.X < point2.X)
            {
                ConfigPoint1 = point1;
                ConfigPoint2 = point2;
            }
            else
            {
                ConfigPoint1 = point2;
                ConfigPoint2 = point1;
            }
        }

        /// <summary>
        /// Only clears DisplayInspectorFlag.
        /// </summary>
        public virtual void HideInspector()
        {
            DisplayInspectorFlag = false;
        }

        /// <summary>
        /// This method converts a frequency point to the displayed 
        /// point in MHz.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public virtual float GetFreqAtX(int x)
        {
            // Goes pixel to sweep reading index, then index to MHz via the sweep collection, so
            // the result snaps to the nearest reading's frequency.
            return IncomingSweepCollection.Instance.FreqPtToMhz(ConvertMouseXToFreqPoint(x));
        }

        /// <summary>
        /// Checks and disables the active style's item so it cannot be picked again, and enables
        /// the others; a style value not listed leaves the items as they are.
        /// </summary>
        private void LoadXAxisLabelButton(XAxisStylesEnum context)
        {
            switch (context)
            {
                case XAxisStylesEnum.Network:
                    _networkChannelsToolStripMenuItem.Checked = true;
                    _networkChannelsToolStripMenuItem.Enabled = false;
                    _frequencyToolStripMenuItem.Checked = false;
                    _frequencyToolStripMenuItem.Enabled = true;
                    _zigbeeChannelsToolStripMenuItem.Checked = false;
                    _zigbeeChannelsToolStripMenuItem.Enabled = true;
                    break;
                case XAxisStylesEnum.Frequency:
                    _networkChannelsToolStripMenuItem.Checked = false;
                    _networkChannelsToolStripMenuItem.Enabled = true;
                    _frequencyToolStripMenuItem.Checked = true;
                    _frequencyToolStripMenuItem.Enabled = false;
                    _zigbeeChannelsToolStripMenuItem.Checked = false;
                    _zigbeeChannelsToolStripMenuItem.Enabled = true;
                    break;
                case XAxisStylesEnum.Zigbee:
                    _networkChannelsToolStripMenuItem.Checked = false;
                    _networkChannelsToolStripMenuItem.Enabled = true;
                    _frequencyToolStripMenuItem.Checked = false;
                    _frequencyToolStripMenuItem.Enabled = true;
                    _zigbeeChannelsToolStripMenuItem.Checked = true;
                    _zigbeeChannelsToolStripMenuItem.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Clearing the cache is enough, because OnPaint rebuilds it from the new Width and Height
        /// on the next paint.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // clearing the graph rectangle causes it to be recalculated
            MyGraphRect = Rectangle.Empty;
        }

        /// <summary>
        /// Draw the spectrogram UI
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // don't proceed if data is not available
            if (!IncomingSweepCollection.Instance.IsInitialized)
            {
                // Nothing at all is drawn, not even the background, until the sweep collection has
                // data.
                return;
            }

            // cache graph rectangle
            if (MyGraphRect == Rectangle.Empty)
            {
                // The rectangle depends on Font and Padding as well as size, but only a resize
                // clears the cache.
                MyGraphRect = CalculateGraphRect(e.Graphics, Width, Height, true);
            }

            // On screen the shared display scheme is used; reports pass their own scheme to Draw.
            Draw(e.Graphics, MyGraphRect, ColorSchemes.Instance.MyDisplayScheme);
        }

        protected virtual void Draw(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            // The order is the z-order: the background clears everything, data is drawn over it,
            // grid lines sit on top of the data, and the two overlays come last so their shading
            // and markers stay visible.
            DrawBackground(g, graphRect, scheme);

            DrawData(g, graphRect, scheme);

            DrawGrid(g, graphRect, scheme);

            DrawConfigOverlays(g, graphRect, scheme);

            DrawDeviceFinderOverlays(g, graphRect, scheme);
        }

        /// <summary>
        /// Computes the plot area inside the control, leaving a left margin for the rotated Y title
        /// and tick labels and a bottom margin for X labels. With onScreen false, as for reports,
        /// the bottom margin is always reserved.
        /// </summary>
        protected virtual Rectangle CalculateGraphRect(Graphics g, int width, int height, bool onScreen)
        {
            // Left margin is padding + font size in points + width of the sample title + 8.
            // Example: Padding 0, 8.25 pt font, measured width 60 gives 76.25, truncated to 76.
            float x = Padding.Left + Font.SizeInPoints + g.MeasureString("Power (dBm)", Font).Width + 8;
            float y = Padding.Bottom;
            // Example: Padding 0, 8.25 pt font, height 300 gives y = 16.25, so the plot is 300 -
            // 16 = 284 pixels tall; a control 400 wide with the 76-pixel margin above gives a plot
            // 324 wide.
            if (XAxisVisible || !onScreen)
            {
                y += Font.SizeInPoints + 8;
            }
            Rectangle graphRect = new Rectangle((int)x, Padding.Top, width - (int)x - Padding.Right, height - Padding.Top - (int)y);
            return graphRect;
        }

        /// <summary>
        /// Base view draws no data; only background, grid and overlays appear.
        /// </summary>
        protected virtual void DrawData(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            // no-op: allow subclasses to implement as needed
        }

        protected virtual void DrawConfigOverlays(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            // Shading and the split cursor appear only while both selection edges are set;
            // otherwise the cursor goes back to the default.
            if (Point.Empty != ConfigPoint1
                    && Point.Empty != ConfigPoint2)
            {
                Cursor = Cursors.VSplit;

                // Shades what lies outside the selection, from the plot's left edge to
                // ConfigPoint1 and from ConfigPoint2 to the right edge, leaving the chosen span
                // unshaded.
                using (SolidBrush brush = new SolidBrush(scheme.ConfigFillColor))
                {
                    g.FillRectangle(brush, graphRect.Left,
                            graphRect.Top,
                            ConfigPoint1.X - graphRect.Left,
                            graphRect.Height - 1);
                    g.FillRectangle(brush, ConfigPoint2.X,
                            graphRect.Top,
                            graphRect.Right - ConfigPoint2.X,
                            graphRect.Height - 1);
                }

                // Outlines each selection edge with a vertical line the full height of the plot.
                using (Pen pen = new Pen(scheme.ConfigOutlineColor, 1))
                {
                    g.DrawLine(pen, ConfigPoint1.X, graphRect.Top, ConfigPoint1.X, graphRect.Bottom - 1);
                    g.DrawLine(pen, ConfigPoint2.X, graphRect.Top, ConfigPoint2.X, graphRect.Bottom - 1);
                }
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }

        protected virtual void DrawDeviceFinderOverlays(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            // Equal indices, or the default of 0 for both, draw nothing.
            if (DevFinderStopFreq > DevFinderStartFreq)
            {
                // Pixels per sweep reading. Example: width 400 and 200 readings give 2, so start
                // index 50 lands 100 pixels right of the plot's left edge.
                DrawFloat idx = (DrawFloat)graphRect.Width / IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep;
                DrawFloat start = graphRect.Left + DevFinderStartFreq * idx;
                DrawFloat stop = graphRect.Left + DevFinderStopFreq * idx;

                // Dashed vertical lines in the border color mark the band's edges.
                using (Pen outlinePen = new Pen(scheme.GraphBorderColor, 1))
                {
                    outlinePen.DashStyle = DashStyle.Dash;
                    // Start line
                    g.DrawLine(outlinePen, start, graphRect.Top, start, graphRect.Bottom);
                    // End line
                    g.DrawLine(outlinePen, stop, graphRect.Top, stop, graphRect.Bottom);
                    // The same pen is reused for solid 2-pixel horizontal bars along the top and
                    // bottom of the band in the finder's own color.
                    outlinePen.Color = scheme.DeviceFinderOutlineColor;
                    outlinePen.Width = (DrawFloat)2.0;
                    outlinePen.DashStyle = DashStyle.Solid;
                    // Top mark
                    g.DrawLine(outlinePen, start, graphRect.Top, stop, graphRect.Top);
                    // Bottom mark
                    g.DrawLine(outlinePen, start, graphRect.Bottom, stop, graphRect.Bottom);
                }
            }
        }

        protected virtual void DrawBackground(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            using (SolidBrush brush = new SolidBrush(scheme.GraphBackColor))
            {
                // Fills the whole surface with the outer color first, then the plot area with the
                // graph color, so stale pixels outside the plot are also erased.
                g.Clear(scheme.BackColor);
                g.FillRectangle(brush, graphRect);
            }
        }

        protected virtual void DrawGrid(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            using (Pen pen = new Pen(scheme.GraphBorderColor))
            {
                // The border is drawn one pixel outside graphRect on every side, so it never
                // covers data plotted at the plot's edges.
                g.DrawRectangle(pen, graphRect.Left - 1, graphRect.Top - 1, graphRect.Width + 1, graphRect.Height + 1);
            }
            DrawYAxis(g, graphRect, scheme);
            DrawXAxis(g, graphRect, scheme);
        }

        /// <summary>
        /// Draws the rotated "Power" title, then dotted gridlines, tick marks and amplitude labels
        /// at a step chosen from the available vertical resolution.
        /// </summary>
        protected virtual void DrawYAxis(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            using (Pen pen = new Pen(scheme.GridColor))
            {
                using (SolidBrush brush = new SolidBrush(scheme.YAxisColor))
                {
                    // The variable named x holds a vertical position here: the plot's vertical
                    // center plus half the title's width, so the title, rotated to read upward
                    // from that point, ends up centered on the plot.
                    DrawFloat x = (DrawFloat)graphRect.Height / 2 + g.MeasureString(ResourceService.GetString("PowerLabel"), Font).Width / 2 + (DrawFloat)graphRect.Top;
                    PointF p = new PointF((DrawFloat)Padding.Left, x);
                    // Rotates 270 degrees about the title's anchor, draws the title, then rotates
                    // the same matrix another 90 degrees about the same point. The net 360 degrees
                    // returns to upright drawing for the labels that follow.
                    Matrix transformMatrix = new Matrix();
                    transformMatrix.RotateAt((DrawFloat)270.0, p);
                    g.Transform = transformMatrix;

                    g.DrawString(ResourceService.GetString("PowerLabel"), Font, brush, (DrawFloat)Padding.Left, x);
                    transformMatrix.RotateAt((DrawFloat)90.0, p);
                    g.Transform = transformMatrix;

                    // Finer steps when there is more room. Above 3 pixels per amplitude unit the
                    // step is 5, above 1.5 it is 10, otherwise 20.
                    int tickStep = 20;
                    // Pixels per amplitude unit between the noise floor and the ceiling; a floor
                    // equal to the ceiling divides by zero here.
                    DrawFloat yRange = (DrawFloat)graphRect.Height / (DataCeilingAmplitude - NoiseFloorAmplitude);
                    if (yRange > 3)
                    {
                        tickStep = 5;
                    }
                    else if (yRange > 1.5)
                    {
                        tickStep = 10;
                    }

                    // Ticks stop a third of a step below the ceiling so a label does not collide
                    // with the plot's top edge. Example: ceiling -20, step 10 gives a limit of
                    // -23.3, so the last tick is -30.
                    DrawFloat endValue = DataCeilingAmplitude - (DrawFloat)tickStep / 3;
                    // Aligns the first tick to a multiple of the step. The C# remainder keeps the
                    // sign, so a floor of -110.5 with step 10 gives -110.5 - (-0.5) = -110, one
                    // that lies inside the plot.
                    int i = (int)(NoiseFloorAmplitude - NoiseFloorAmplitude % tickStep);
                    while (i < endValue)
                    {
                        // Maps amplitude to pixels from the bottom; x is again used as a vertical
                        // coordinate.
                        x = graphRect.Bottom - (i - NoiseFloorAmplitude) * yRange;
                        
                            // draw value
                        SizeF size = g.MeasureString(i.ToString(), Font);
                        // Each label is right-aligned MySpacing pixels left of the plot and
                        // vertically centered on its tick.
                        g.DrawString(i.ToString(), Font, brush, (DrawFloat)graphRect.Left - MySpacing - size.Width, x - size.Height / 2);

                        // draw gridline
                        pen.Color = scheme.GridColor;
                        pen.DashStyle = DashStyle.Dot;
                        g.DrawLine(pen, graphRect.Left, x, graphRect.Right, x);

                        // draw tick
                        pen.Color = scheme.TickColor;
                        pen.DashStyle = DashStyle.Solid;
                        // The solid tick straddles the left border, from 3 pixels outside to 1
                        // pixel inside.
                        g.DrawLine(pen, graphRect.Left - 3, x, graphRect.Left + 1, x);

                        i += tickStep;
                    } 
                }


            }
        }

        /// <summary>
        /// Draws the X axis in one of three styles: numeric MHz ticks, labels centered on Wi-Fi
        /// channels, or ZigBee channel boundaries with centered labels. Each style counts its
        /// labels and adds an axis title only when there are few enough labels to leave room.
        /// </summary>
        protected virtual void DrawXAxis(Graphics g, Rectangle graphRect, ColorScheme scheme)
        {
            // Pixels per MHz across the device's full range, the same quantity as PixelsPerMHz but
            // from the graphRect passed in, so it also fits report bitmaps.
            DrawFloat freqStepRatio = (DrawFloat)(graphRect.Width / (IncomingSweepCollection.Instance.MyDeviceModel.MyMaxFrequencyMhz - IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz));

            DrawFloat y, x; 
            int labelCount = 0; // to check for crowding - so that the axis title is drawn only when there is enough room.
            switch (_displayContext)
            {
                case XAxisStylesEnum.Frequency:
                    
                    // Picks a MHz step from the horizontal density. Under 2 px/MHz it is 50, under
                    // 4 it is 20, under 7 it is 10, under 15 it is 5, under 30 it is 2, and
                    // otherwise 1.
                    int tickStep = 1;
                    if (freqStepRatio < 2)
                    {
                        tickStep = 50;
                    }
                    else if (freqStepRatio < 4)
                    {
                        tickStep = 20;
                    }
                    else if (freqStepRatio < 7)
                    {
                        tickStep = 10;
                    }
                    else if (freqStepRatio < 15)
                    {
                        tickStep = 5;
                    }
                    else if (freqStepRatio < 30)
                    {
                        tickStep = 2;
                    }

                    // First label is the next multiple of the step above the minimum. Example:
                    // minimum 2400, step 20 gives 2400 - 0 + 20 = 2420.
                    int labelFreq = (int)(IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz - 
                                          IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz % tickStep + tickStep);
                    // Skips a label that would sit within half a step of the left edge. Example:
                    // minimum 2404, step 5 first gives 2405, which is only 1 MHz away, so it moves
                    // to 2410.
                    if (labelFreq - IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz < tickStep / 2f)
                    {
                        labelFreq += tickStep;
                    }

                    // Likewise stops half a step before the maximum, so no label runs past the
                    // right edge.
                    while (labelFreq <= IncomingSweepCollection.Instance.MyDeviceModel.MyMaxFrequencyMhz - tickStep / 2f)
                    {
                        using (SolidBrush brush = new SolidBrush(scheme.XAxisColor))
                        {
                            using (Pen pen = new Pen(scheme.GridColor))
                            {
                                // Each label frequency is converted to a pixel offset from the
                                // plot's left edge.
                                x = graphRect.Left + (labelFreq - IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz) * freqStepRatio;

                                // draw gridline
                                pen.Color = scheme.GridColor;
                                pen.DashStyle = DashStyle.Dot;
                                // Gridlines and ticks are drawn even when XAxisVisible is false;
                                // only the numbers and title are suppressed.
                                g.DrawLine(pen, x, graphRect.Top + 1, x, graphRect.Bottom + 1);

                                // draw tick
                                pen.Color = scheme.TickColor;
                                pen.DashStyle = DashStyle.Solid;
                                // The tick spans 2 pixels on each side of the bottom border.
                                g.DrawLine(pen, x, graphRect.Bottom - 2, x, graphRect.Bottom + 2);

                                if (XAxisVisible)
                                {
                                    // draw label
                                    y = graphRect.Bottom + 4;
                                    x -= g.MeasureString(labelFreq.ToString(), Font).Width / 2;
                                    g.DrawString(labelFreq.ToString(), Font, brush, x, y);                                    
                                }

                                labelFreq += tickStep;
                                labelCount++;
                            }
                        }
                    }
                    // The title shares the labels' row at the left edge, so it appears only when
                    // fewer than 5 labels were drawn.
                    if (XAxisVisible
                            && labelCount < 5)
                    {
                        using (SolidBrush brush = new SolidBrush(scheme.XAxisColor))
                        {
                            g.DrawString("Frequency", Font, brush, graphRect.Left,
                                graphRect.Bottom + MySpacing);
                        }
                    }
                    break;
                // Wi-Fi style draws labels only, with no gridlines or ticks, and nothing at all
                // when the axis is hidden or the channel list is unset.
                case XAxisStylesEnum.Network:
                    y = graphRect.Bottom + MySpacing;
                    if (NetworkChannels == null
                            || XAxisVisible == false)
                    {
                        break;
                    }
                    // Locks the collection while enumerating it; any code that changes it must
                    // lock the same object for this to protect the loop.
                    lock (NetworkChannels)
                    {
                        using (SolidBrush brush = new SolidBrush(scheme.XAxisColor))
                        {
                            foreach (Channel channel in NetworkChannels)
                            {
                                // Each name is centered on the channel's midpoint. Example: a
                                // channel from 2401 to 2423 MHz is labeled at 2412.
                                DrawFloat tick = (channel.MaxFreqMhz + channel.MinFreqMhz) / 2;
                                x = graphRect.Left + (tick - IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz) * freqStepRatio;
                                x -= g.MeasureString(channel.Name.ToString(), Font).Width / 2;
                                g.DrawString(channel.Name.ToString(), Font, brush, x, y);
                                labelCount++;
                            }
                            if (XAxisVisible
                                    && labelCount < 5)
                            {
                                g.DrawString("Wi-Fi Channels", Font, brush, graphRect.Left, graphRect.Bottom + MySpacing);
                            }
                        }
                    }
                    break;
                // ZigBee style draws boundary gridlines even when the axis is hidden; only labels
                // and title depend on XAxisVisible.
                case XAxisStylesEnum.Zigbee:
                    if (ZigbeeChannels == null)
                    {
                        break;
                    }
                    lock (ZigbeeChannels)
                    {
                        using (SolidBrush brush = new SolidBrush(scheme.XAxisColor))
                        {
                            using (Pen pen = new Pen(scheme.GridColor))
                            {
                                // draw left border of first gridline
                                if (ZigbeeChannels.Count > 0)
                                {
                                    // One line at the first channel's lower edge, then one at each
                                    // channel's upper edge. Channels listed in ascending, adjacent
                                    // order therefore get one line per boundary.
                                    x = graphRect.Left + (ZigbeeChannels[0].MinFreqMhz - IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz) * freqStepRatio;
                                    // draw gridline
                                    pen.Color = scheme.GridColor;
                                    pen.DashStyle = DashStyle.Dot;
                                    g.DrawLine(pen, x, graphRect.Top + 1, x, graphRect.Bottom + 1);
                                    // draw tick
                                    pen.Color = scheme.TickColor;
                                    pen.DashStyle = DashStyle.Solid;
                                    g.DrawLine(pen, x, graphRect.Bottom - 2, x, graphRect.Bottom + 2);
                                }

                                foreach (Channel channel in ZigbeeChannels)
                                {
                                    // Boundary line at this channel's upper edge.
                                    x = graphRect.Left + (channel.MaxFreqMhz - IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz) * freqStepRatio;
                                    // draw gridline
                                    pen.Color = scheme.GridColor;
                                    pen.DashStyle = DashStyle.Dot;
                                    g.DrawLine(pen, x, graphRect.Top + 1, x, graphRect.Bottom + 1);
                                    // draw tick
                                    pen.Color = scheme.TickColor;
                                    pen.DashStyle = DashStyle.Solid;
                                    g.DrawLine(pen, x, graphRect.Bottom - 2, x, graphRect.Bottom + 2);

                                    // The label goes at the channel's midpoint, as in the Wi-Fi
                                    // style.
                                    if (XAxisVisible)
                                    {
                                        // draw label
                                        DrawFloat tick = (channel.MaxFreqMhz + channel.MinFreqMhz) / 2;
                                        x = graphRect.Left + (tick - IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz) * freqStepRatio;
                                        x -= g.MeasureString(channel.Name.ToString(), Font).Width / 2;
                                        y = graphRect.Bottom + MySpacing;
                                        g.DrawString(channel.Name.ToString(), Font, brush, x, y);
                                    }
                                    labelCount++;
                                }
                                // Unlike the other styles, the title is allowed with up to 6
                                // labels, and labelCount counts channels even when labels are
                                // hidden.
                                if (XAxisVisible
                                        && labelCount < 7)
                                {
                                    g.DrawString("ZigBee Channels", Font, brush,
                                                graphRect.Left, graphRect.Bottom + MySpacing);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Static helper that centers a large "BETA" line and a smaller instruction line in a
        /// rectangle the size of graphRect. Positions are measured from the surface origin, not
        /// from graphRect's Left and Top.
        /// </summary>
        public static void DrawWatermark(Graphics g, Rectangle graphRect, Font f, ColorScheme scheme)
        {
            string watermark = "BETA";
            // 40-point and, below, 20-point fonts in the caller's font family.
            Font titleFont = new Font(f.FontFamily, 40);
            SolidBrush wmBrush = new SolidBrush(scheme.WatermarkColor);

            SizeF size;
            size = g.MeasureString(watermark, titleFont);
            // Centers the first line vertically within the rectangle's height.
            DrawFloat y = (graphRect.Height - size.Height) / 2;
            // watermark
            g.DrawString(watermark, titleFont, wmBrush, (graphRect.Width - size.Width) / 2, y);
            // The second line starts below the first by the font's point size plus 5, not by the
            // measured line height.
            y += titleFont.SizeInPoints + 5F;

            watermark = "Click the Play button to begin";
            titleFont = new Font(f.FontFamily, 20);
            size = g.MeasureString(watermark, titleFont);
            // instructions
            g.DrawString(watermark, titleFont, wmBrush, (graphRect.Width - size.Width) / 2, y);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Converts a pixel to the nearest sweep reading index. Example: width 400, 200 readings, x
        /// 101 pixels right of the plot's left edge gives 101 / 2 = 50.5, which Math.Round's
        /// default round-half-to-even makes 50.
        /// </summary>
        protected int ConvertMouseXToFreqPoint(int x)
        {
            // Pixels left of the plot give negative indices; no clamping is done.
            return (int)Math.Round((double)((x - MyGraphRect.Left) / (MyGraphRect.Width / (DrawFloat)IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep)));
        }

        /// <summary>
        /// Convert a horizontal pixel value in the graph to a frequency value in MHz.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public DrawFloat ConvertMouseXToMhz(int x)
        {
            // Inverse of ConvertMhzToMouseX. Example: plot left 76, 4 px/MHz, minimum 2400 MHz; x
            // = 176 gives 100 / 4 + 2400 = 2425 MHz.
            return (x - MyGraphRect.Left) / PixelsPerMHz + IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz;
        }

        protected int ConvertMhzToMouseX(float freq)
        {
            // Maps MHz linearly onto pixels and truncates to an int, so the result can be up to a
            // pixel left of the exact position.
            return (int)(MyGraphRect.Left + (freq - IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz) * PixelsPerMHz);
        }

        protected int ConvertMouseYToRssi(float y)
        {
            // Inverts the vertical mapping from the ceiling downward. Example: height 256, ceiling
            // 256, floor 0 gives 1 px per RSSI step, so y 56 below the top becomes 200.
            return MyDataCeiling - (int)Math.Round((double)((y - MyGraphRect.Top) / (MyGraphRect.Height / (DrawFloat)(MyDataCeiling - MyNoiseFloor))));
        }

        /// <summary>
        /// Compact time label: on a whole minute it returns the culture's short time with " AM"/"
        /// PM" removed; otherwise it returns only the seconds, unpadded, after a dot.
        /// </summary>
        protected string TimeToReallyShortTimeString(DateTime time)
        {
            string s = "";
            if (time.Second == 0)
            {
                s = time.ToShortTimeString();
                s = s.Replace(" AM", "");
                s = s.Replace(" PM", "");
                s = s.Trim();
            }
            else // elegant but basically unreadable hack
            {
                // Example: 14:30:07 gives ".7".
                s = "." + time.Second;
            }
            return s;
        }

        /// <summary>
        /// Orders the two pixels so the hardware always gets the lower frequency first, whichever
        /// way the user dragged.
        /// </summary>
        private void SetConfig(int x1, int x2)
        {
            if (x1 < x2)
            {
                ConfigureHardware(ConvertMouseXToMhz(x1), ConvertMouseXToMhz(x2));
            }
            else
            {
                ConfigureHardware(ConvertMouseXToMhz(x2), ConvertMouseXToMhz(x1));
            }
        }

        /// <summary>
        /// Fancy Calculator and Setter of device settings.
        /// </summary>
        /// <param name="startFreqMHz"></param>
        /// <param name="stopFreqMHz"></param>
        public void ConfigureHardware(float startFreqMHz, float stopFreqMHz)
        {
            // Spans under 1 MHz are ignored and the device is left unchanged.
            if ((stopFreqMHz - startFreqMHz) < 1)
            {
                return;
            }

            // Dwell time grows with span: span / 150 * 1000. Example: a 100 MHz span gives 666.67.
            float dwellTime = ((stopFreqMHz - startFreqMHz) / 150) * 1000f;
            float sweepRate = 1.25f;

            #region Spanalyzer-II-Specific Sweep Rate Calculation

            // For starts strictly between 2300 and 2600 MHz, dwell is rounded so that 1000 divided
            // by it is a whole number, and the sweep factor drops to 0.65.
            if (startFreqMHz > 2300 && startFreqMHz < 2600)
            {
                // Example: 666.67 gives 1000 / 666.67 = 1.5, truncated to 1, so dwell becomes 1000
                // and sweepTime 650.
                dwellTime = 1000f / (int)(1000f / dwellTime);
                sweepRate = .65f;
            }

            #endregion

            // Outside that band, sweep time is dwell times 1.25; for the 100 MHz example that is
            // 833.3.
            float sweepTime = dwellTime * sweepRate;
            // Human-readable preset name, for example "2400 to 2483.5 MHz", with at most one
            // decimal.
            string resolutionType = startFreqMHz.ToString("0.#") + " to " + stopFreqMHz.ToString("0.#") + " MHz";

            // The settings are built for whatever device is active at call time and then applied
            // to it.
            ISweepSettings config = SweepSettingsFactory.CreateSettingsFromPresetConfig(DeviceManager.Instance.MyActiveDevice, 
                                                                                              resolutionType, 
                                                                                              startFreqMHz, 
                                                                                              stopFreqMHz, 
                                                                                              dwellTime, 
                                                                                              sweepTime);

            DeviceManager.Instance.ChangeSettings(config);
        }
        #endregion

        #region private event handlers

        /// <summary>
        /// Zoom retunes the device to the selected span; the selection itself is left in place.
        /// </summary>
        private void ZoomToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (ConfigIsDisplayed)
            {
                SetConfig(ConfigPoint1.X, ConfigPoint2.X);
            }

        }

        private void FindThisSignalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int startFreq = -1;
            int stopFreq = -1;
            // -1 marks "no selection" so the event below is skipped when nothing was selected.
            if (ConfigIsDisplayed)
            {
                startFreq = ConvertMouseXToFreqPoint(ConfigPoint1.X);
                stopFreq = ConvertMouseXToFreqPoint(ConfigPoint2.X);
            }

            // The selection is cleared before the event is raised, so handlers see a view with no
            // selection.
            UpdateConfigPoints(Point.Empty, Point.Empty);

            // An index of -1 means no selection, so a range that starts exactly at the first
            // reading is still sent.
            if (startFreq != -1
                    && stopFreq != -1)
            {
                InvokeDevFinderZoomEvent(startFreq, stopFreq);
            }
        }



        #endregion

        #region IReportable methods

        /// <summary>
        /// Identifies this view as a chart for the reporting code.
        /// </summary>
        public virtual ReportType ReportType()
        {
            return View.ReportType.Chart;
        }

        /// <summary>
        /// Report time range as the head and tail of the player's current data window, formatted
        /// "G" in the current culture and joined by "-".
        /// </summary>
        public virtual string ReportTimeStamp
        {
            get
            {
                return ReportHeadTime.ToString("G") + "-" + ReportTailTime.ToString("G");
            }
        }

        public virtual DateTime ReportHeadTime
        {
            get
            {
                return DataPlayer.Instance.MyDataWindow.MyHeadTime;
            }
        }

        public virtual DateTime ReportTailTime
        {
            get
            {
                return DataPlayer.Instance.MyDataWindow.MyTailTime;
            }
        }
        #endregion

        /// <summary>
        /// Forwards the clicked item's Text, such as "Frequency" or "Wi-Fi Channels", as the
        /// event's sender. This handler does not change XAxisStyle itself.
        /// </summary>
        private void ToolStripMenuItem_Click(object sender, EventArgs eventArgs)
        {
            EventHandler<EventArgs> eventLocal = XAxisLabelChangedEvent;
            if (eventLocal != null)
            {
                XAxisLabelChangedEvent(((ToolStripMenuItem)sender).Text, eventArgs);
            }
        }

        /// <summary>
        /// The two color items behave as a radio pair, and the choice is written to the
        /// DensityClassicColorStyle setting, false for amplitude coloring.
        /// </summary>
        private void ColorByAmplitudeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _colorByAmplitudeToolStripMenuItem.Checked = true;
            _colorByDensityToolStripMenuItem.Checked = false;
            // Only the setting value is changed; nothing here saves settings or repaints.
            Settings.Default.DensityClassicColorStyle = _colorByDensityToolStripMenuItem.Checked;
        }

        private void ColorByDensityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _colorByAmplitudeToolStripMenuItem.Checked = false;
            _colorByDensityToolStripMenuItem.Checked = true;
            Settings.Default.DensityClassicColorStyle = _colorByDensityToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Re-reads the setting each time the menu opens, so the check marks match changes made
        /// elsewhere.
        /// </summary>
        private void XAxisLabelsContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            _colorByAmplitudeToolStripMenuItem.Checked = !Settings.Default.DensityClassicColorStyle;
            _colorByDensityToolStripMenuItem.Checked = Settings.Default.DensityClassicColorStyle;
        }

        /// <summary>
        /// Renders the view into a new w-by-h bitmap owned by the caller, using the given scheme
        /// instead of the display scheme.
        /// </summary>
        public virtual Image GetReportImage(bool xAxisVisible, ColorScheme colorScheme, int w, int h)
        {
            // Sets the control's own XAxisVisible, so the choice also affects later on-screen
            // painting.
            XAxisVisible = xAxisVisible;

            Bitmap b = new Bitmap(w, h);
            Graphics g = Graphics.FromImage(b);
            // onScreen false always reserves the bottom margin, and the rectangle is local to the
            // bitmap; the cached MyGraphRect is not changed.
            Rectangle graphRect = CalculateGraphRect(g, b.Width, b.Height, false);
            Draw(g, graphRect, colorScheme);

            // Trial builds stamp the watermark over the finished chart.
            if (ApplicationProperties.IsTrial)
            {
                DrawWatermark(g, graphRect, Font, colorScheme);
            }

            return b;
        }


    }
}
