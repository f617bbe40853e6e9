/*
 * A user-control view that stacks a density view above a waterfall view, with a toolbar that
 * toggles which density layers are drawn. Each toggle updates the density view and writes the
 * matching Settings.Default value, so the next instance restores the same choices. When a
 * controller is supplied, both child views are handed to it and given channel collections built
 * from its frequency range. Device-finder ranges picked in either view are copied to both views
 * and the controller, then re-raised. X-axis label changes are forwarded to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using RalnoVan.Controller;
using System.Drawing;
using RalnoVan.Model.WiFi;
using RalnoVan.Properties;
using System.ComponentModel.Design;

namespace RalnoVan.View
{
    public sealed class OverviewUnit : ChanalyzerBaseView
    {
        /// <summary>
        /// Fixed-length array of seven slots, created once and returned as the same instance by
        /// every read of MyMenuItems.
        /// </summary>
        private readonly ToolStripItem[] _myMenuItems = new ToolStripItem[7];

        public OverviewUnit()
        {
            InitializeComponent();
            // Only the button states are restored here; the density view's own display flags stay
            // at the designer value true until InitControllerConnection copies the settings onto
            // them.
            currentToolStripButton.Checked = Settings.Default.DensityDisplayCurrent;
            averageToolStripButton.Checked = Settings.Default.DensityDisplayAverage;
            maxToolStripButton.Checked = Settings.Default.DensityDisplayMax;
            densityToolStripButton.Checked = Settings.Default.DensityDisplayDensity;
            networksToolStripButton.Checked = Settings.Default.DensityDisplayNetworks;
            transmittersToolStripButton.Checked = Settings.Default.DensityDisplayTransmitters;

            // _displayTransmitterButton starts false, so the Transmitters button is hidden until
            // DisplayTransmittersButton is set to true.
            transmittersToolStripButton.Visible = DisplayTransmittersButton;
        }

        public OverviewUnit(WiSpyController wispyController)
            : this()
        {
            // The setter subscribes the data-player and device-finder handlers before
            // InitControllerConnection runs, and InitControllerConnection reads the controller's
            // frequency range, so a null controller throws here.
            this.MyWiSpyController = wispyController;
            this.InitControllerConnection();
        }

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The data player is a long-lived singleton, so its handler is removed here too.
            if (disposing)
                DisconnectEvents();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverviewUnit));
            this.MySplitContainer = new RalnoVan.View.GripSplitContainer();
            this.MyDensityView = new RalnoVan.View.DensityView();
            this.MyWaterfallView = new RalnoVan.View.WaterfallView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.currentToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.averageToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.maxToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.densityToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.networksToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.transmittersToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.MySplitContainer.Panel1.SuspendLayout();
            this.MySplitContainer.Panel2.SuspendLayout();
            this.MySplitContainer.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // MySplitContainer
            // 
            this.MySplitContainer.BackColor = System.Drawing.Color.Black;
            this.MySplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MySplitContainer.ForeColor = System.Drawing.Color.Black;
            this.MySplitContainer.Location = new System.Drawing.Point(0, 25);
            this.MySplitContainer.MinimumSize = new System.Drawing.Size(0, 151);
            this.MySplitContainer.Name = "MySplitContainer";
            this.MySplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // MySplitContainer.Panel1
            // 
            this.MySplitContainer.Panel1.Controls.Add(this.MyDensityView);
            this.MySplitContainer.Panel1MinSize = 60;
            // 
            // MySplitContainer.Panel2
            // 
            this.MySplitContainer.Panel2.Controls.Add(this.MyWaterfallView);
            this.MySplitContainer.Panel2MinSize = 80;
            this.MySplitContainer.Size = new System.Drawing.Size(782, 306);
            this.MySplitContainer.SplitterDistance = 150;
            this.MySplitContainer.SplitterWidth = 7;
            this.MySplitContainer.TabIndex = 2;
            // 
            // MyDensityView
            // 
            this.MyDensityView.Cursor = System.Windows.Forms.Cursors.Default;
            this.MyDensityView.DevFinderStartFreq = 0;
            this.MyDensityView.DevFinderStopFreq = 0;
            this.MyDensityView.DisplayAverageTrace = true;
            this.MyDensityView.DisplayCurrentTrace = true;
            this.MyDensityView.DisplayDensity = true;
            this.MyDensityView.DisplayMaxTrace = true;
            this.MyDensityView.DisplayNetworks = true;
            this.MyDensityView.DisplayOutline = false;
            this.MyDensityView.DisplayTransmitters = true;
            this.MyDensityView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyDensityView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyDensityView.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.MyDensityView.LegendImageLabel = null;
            this.MyDensityView.LegendMaxLabel = null;
            this.MyDensityView.LegendMinLabel = null;
            this.MyDensityView.Location = new System.Drawing.Point(0, 0);
            this.MyDensityView.Margin = new System.Windows.Forms.Padding(0);
            this.MyDensityView.MaxStepDensity = 0F;
            this.MyDensityView.MyDataCeiling = 255;
            this.MyDensityView.MyNoiseFloor = 0;
            this.MyDensityView.MyTransmitterCollection = null;
            this.MyDensityView.Name = "MyDensityView";
            this.MyDensityView.NetworkChannels = null;
            this.MyDensityView.Padding = new System.Windows.Forms.Padding(5, 5, 5, 2);
            this.MyDensityView.Size = new System.Drawing.Size(782, 150);
            this.MyDensityView.TabIndex = 1;
            this.MyDensityView.XAxisVisible = true;
            this.MyDensityView.ZigbeeChannels = null;
            // 
            // MyWaterfallView
            // 
            this.MyWaterfallView.BackColor = System.Drawing.Color.Black;
            this.MyWaterfallView.Cursor = System.Windows.Forms.Cursors.Default;
            this.MyWaterfallView.DevFinderStartFreq = 0;
            this.MyWaterfallView.DevFinderStopFreq = 0;
            this.MyWaterfallView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyWaterfallView.DrawTimeLabel = true;
            this.MyWaterfallView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyWaterfallView.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(10)))), ((int)(((byte)(10)))));
            this.MyWaterfallView.LegendImageLabel = null;
            this.MyWaterfallView.LegendMaxLabel = null;
            this.MyWaterfallView.LegendMinLabel = null;
            this.MyWaterfallView.Location = new System.Drawing.Point(0, 0);
            this.MyWaterfallView.Margin = new System.Windows.Forms.Padding(0);
            this.MyWaterfallView.MyDataCeiling = 168;
            this.MyWaterfallView.MyNoiseFloor = 0;
            this.MyWaterfallView.MyTimeSpan = System.TimeSpan.Parse("00:00:00");
            this.MyWaterfallView.Name = "MyWaterfallView";
            this.MyWaterfallView.NetworkChannels = null;
            this.MyWaterfallView.Padding = new System.Windows.Forms.Padding(5);
            this.MyWaterfallView.Size = new System.Drawing.Size(782, 149);
            this.MyWaterfallView.TabIndex = 0;
            this.MyWaterfallView.XAxisVisible = false;
            this.MyWaterfallView.ZigbeeChannels = null;
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackgroundImage = global::RalnoVan.Properties.Resources.gradientDark;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.currentToolStripButton,
            this.averageToolStripButton,
            this.maxToolStripButton,
            this.densityToolStripButton,
            this.networksToolStripButton,
            this.transmittersToolStripButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(782, 25);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // currentToolStripButton
            // 
            this.currentToolStripButton.CheckOnClick = true;
            this.currentToolStripButton.Image = global::RalnoVan.Properties.Resources.current;
            this.currentToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.currentToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.currentToolStripButton.Name = "currentToolStripButton";
            this.currentToolStripButton.Size = new System.Drawing.Size(70, 22);
            this.currentToolStripButton.Text = "Current";
            this.currentToolStripButton.Click += new System.EventHandler(this.currentToolStripButton_CheckedChanged);
            // 
            // averageToolStripButton
            // 
            this.averageToolStripButton.CheckOnClick = true;
            this.averageToolStripButton.Image = global::RalnoVan.Properties.Resources.average;
            this.averageToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.averageToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.averageToolStripButton.Name = "averageToolStripButton";
            this.averageToolStripButton.Size = new System.Drawing.Size(73, 22);
            this.averageToolStripButton.Text = "Average";
            this.averageToolStripButton.Click += new System.EventHandler(this.averageToolStripButton_CheckedChanged);
            // 
            // maxToolStripButton
            // 
            this.maxToolStripButton.CheckOnClick = true;
            this.maxToolStripButton.Image = global::RalnoVan.Properties.Resources.max;
            this.maxToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.maxToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.maxToolStripButton.Name = "maxToolStripButton";
            this.maxToolStripButton.Size = new System.Drawing.Size(52, 22);
            this.maxToolStripButton.Text = "Max";
            this.maxToolStripButton.Click += new System.EventHandler(this.maxToolStripButton_CheckedChanged);
            // 
            // densityToolStripButton
            // 
            this.densityToolStripButton.CheckOnClick = true;
            this.densityToolStripButton.Image = global::RalnoVan.Properties.Resources.density;
            this.densityToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.densityToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.densityToolStripButton.Name = "densityToolStripButton";
            this.densityToolStripButton.Size = new System.Drawing.Size(69, 22);
            this.densityToolStripButton.Text = "Density";
            this.densityToolStripButton.Click += new System.EventHandler(this.densityToolStripButton_CheckedChanged);
            // 
            // networksToolStripButton
            // 
            this.networksToolStripButton.CheckOnClick = true;
            this.networksToolStripButton.Image = global::RalnoVan.Properties.Resources.networks;
            this.networksToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.networksToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.networksToolStripButton.Name = "networksToolStripButton";
            this.networksToolStripButton.Size = new System.Drawing.Size(80, 22);
            this.networksToolStripButton.Text = "Networks";
            this.networksToolStripButton.Click += new System.EventHandler(this.networksToolStripButton_CheckedChanged);
            // 
            // transmittersToolStripButton
            // 
            this.transmittersToolStripButton.CheckOnClick = true;
            this.transmittersToolStripButton.Image = global::RalnoVan.Properties.Resources.transmitters;
            this.transmittersToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.transmittersToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.transmittersToolStripButton.Name = "transmittersToolStripButton";
            this.transmittersToolStripButton.Size = new System.Drawing.Size(96, 22);
            this.transmittersToolStripButton.Text = "Transmitters";
            this.transmittersToolStripButton.Click += new System.EventHandler(this.transmittersToolStripButton_CheckedChanged);
            // 
            // OverviewUnit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MySplitContainer);
            this.Controls.Add(this.toolStrip1);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(10)))), ((int)(((byte)(10)))));
            this.Name = "OverviewUnit";
            this.Size = new System.Drawing.Size(782, 331);
            this.MySplitContainer.Panel1.ResumeLayout(false);
            this.MySplitContainer.Panel2.ResumeLayout(false);
            this.MySplitContainer.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public WaterfallView MyWaterfallView;
        public DensityView MyDensityView;
        private GripSplitContainer MySplitContainer;
        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripButton currentToolStripButton;
        private ToolStripButton averageToolStripButton;
        private ToolStripButton maxToolStripButton;
        private ToolStripButton densityToolStripButton;
        private ToolStripButton networksToolStripButton;
        private ToolStripButton transmittersToolStripButton;
        private WiSpyController _myWiSpyController;
        private bool _displayTransmitterButton;

        public WiSpyController MyWiSpyController
        {
            get { return _myWiSpyController; }
            set
            {
                // Clearing unsubscribes even if nothing was subscribed; removing a handler that
                // was never added is a no-op for C# events.
                if (value == null)
                {
                    DisconnectEvents();
                    _myWiSpyController = value;

                }
                else
                {
                    // Unsubscribing from the previous controller first keeps each handler attached
                    // once, so replacing the controller does not make DeviceFinderChanged fire
                    // twice per change.
                    if (_myWiSpyController != null)
                        DisconnectEvents();
                    _myWiSpyController = value;
                    ConnectEvents();
                }
            }
        }

        [Category("Appearance")]
        public bool DisplayTransmittersButton
        {
            get { return _displayTransmitterButton; }
            set
            {
                _displayTransmitterButton = value;
                // Null-checked so the setter still works if it runs before InitializeComponent has
                // created the button.
                if (transmittersToolStripButton != null)
                {
                    transmittersToolStripButton.Visible = _displayTransmitterButton;
                }
            }
        }

        public override bool AddToCollection
        {
            get { return false; }
        }

        [Browsable(false)]
        public override ToolStripItem[] MyMenuItems
        {
            get { return _myMenuItems; }
        }

        public bool WaterfallVisible
        {
            get { return !MySplitContainer.Panel2Collapsed; }
            // Showing the waterfall means un-collapsing Panel2, so the two values are always
            // inverses.
            set { MySplitContainer.Panel2Collapsed = !value; }
        }

        public bool ColorByDensity
        {
            get { return Settings.Default.DensityClassicColorStyle; }
            set { Settings.Default.DensityClassicColorStyle = value; }
        }

        private void maxToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            MyDensityView.DisplayMaxTrace = maxToolStripButton.Checked;
            Settings.Default.DensityDisplayMax = maxToolStripButton.Checked;
        }

        private void currentToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            MyDensityView.DisplayCurrentTrace = currentToolStripButton.Checked;
            Settings.Default.DensityDisplayCurrent = currentToolStripButton.Checked;
        }

        private void averageToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            MyDensityView.DisplayAverageTrace = averageToolStripButton.Checked;
            Settings.Default.DensityDisplayAverage = averageToolStripButton.Checked;
        }

        private void densityToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            MyDensityView.DisplayDensity = densityToolStripButton.Checked;
            Settings.Default.DensityDisplayDensity = densityToolStripButton.Checked;
        }

        private void transmittersToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            MyDensityView.DisplayTransmitters = transmittersToolStripButton.Checked;
            Settings.Default.DensityDisplayTransmitters = transmittersToolStripButton.Checked;
        }

        private void networksToolStripButton_CheckedChanged(object sender, EventArgs e)
        {
            MyDensityView.DisplayNetworks = networksToolStripButton.Checked;
            Settings.Default.DensityDisplayNetworks = networksToolStripButton.Checked;
        }

        public void NetworkGridUnit_ApCheckedEvent(object sender, ApCheckedEventArgs e)
        {
            this.MyDensityView.NetworkGridView_ApCheckedEvent(this, e);
        }

        public void ClearAccessPoints()
        {
            this.MyDensityView.ClearAccessPoints();
        }

        public void DataPlayer_CommandChangedEvent(object sender, CommandChangedEventArgs e)
        {
        }
        

        private void InitControllerConnection()
        {
            // Channel collections cover only the controller's min to max MHz range, starting from
            // empty collections.
            ChannelFactory chanelFactory = new ChannelFactory(MyWiSpyController.MinFrequencyMhz, MyWiSpyController.MaxFrequencyMhz);
            MyDensityView.NetworkChannels = chanelFactory.BuildNetworkCollection(new Collection<Channel>());
            MyDensityView.ZigbeeChannels = chanelFactory.BuildZigbeeCollection(new Collection<Channel>());

            MyDensityView.DisplayCurrentTrace = Settings.Default.DensityDisplayCurrent;
            MyDensityView.DisplayMaxTrace = Settings.Default.DensityDisplayMax;
            MyDensityView.DisplayAverageTrace = Settings.Default.DensityDisplayAverage;
            MyDensityView.DisplayDensity = Settings.Default.DensityDisplayDensity;
            MyDensityView.DisplayTransmitters = Settings.Default.DensityDisplayTransmitters;
            MyDensityView.DisplayNetworks = Settings.Default.DensityDisplayNetworks;

            MyWiSpyController.MyDensityView = MyDensityView;

            // The waterfall receives the same collection instances as the density view, so both
            // views draw identical channel markers.
            MyWaterfallView.NetworkChannels = MyDensityView.NetworkChannels;
            MyWaterfallView.ZigbeeChannels = MyDensityView.ZigbeeChannels;

            MyWiSpyController.MyWaterfallView = MyWaterfallView;

            // These subscriptions are removed only in the public Dispose() below, not in
            // Dispose(bool).
            MyDensityView.XAxisLabelChangedEvent += XAxisLabelChanged;
            MyWaterfallView.XAxisLabelChangedEvent += XAxisLabelChanged;
        }

        public void ConnectEvents()
        {
            DataPlayer.Instance.CommandChangedEvent += DataPlayer_CommandChangedEvent;
            MyDensityView.DeviceFinderChangedEvent += DeviceFinderChanged;
            MyWaterfallView.DeviceFinderChangedEvent += DeviceFinderChanged;
        }

        public void DisconnectEvents()
        {
            DataPlayer.Instance.CommandChangedEvent -= DataPlayer_CommandChangedEvent;
            MyDensityView.DeviceFinderChangedEvent -= DeviceFinderChanged;
            MyWaterfallView.DeviceFinderChangedEvent -= DeviceFinderChanged;
        }

        /// <summary>
        /// Declared as a public delegate field rather than an event, so outside code can also
        /// assign or invoke it directly.
        /// </summary>
        public EventHandler<System.EventArgs> XAxisLabelChangedEvent;

        private void XAxisLabelChanged(object sender, System.EventArgs e)
        {
            if (XAxisLabelChangedEvent != null)
            {
                // Subscribers receive the string form of the originating view as sender, not the
                // view object.
                XAxisLabelChangedEvent(sender.ToString(), e);
            }
        }

        public event EventHandler<DeviceFinderChangedEventArgs> DeviceFinderChangedEvent;

        /// <summary>
        /// Whichever view raised the change, both views and the controller end up with the same
        /// start and stop indices; subscribers then see this control as sender, not the child view.
        /// </summary>
        private void DeviceFinderChanged(object sender, DeviceFinderChangedEventArgs e)
        {
            MyDensityView.DevFinderStartFreq = e.MyStartFreqIndex;
            MyWaterfallView.DevFinderStartFreq = e.MyStartFreqIndex;
            MyDensityView.DevFinderStopFreq = e.MyStopFreqIndex;
            MyWaterfallView.DevFinderStopFreq = e.MyStopFreqIndex;

            if (MyWiSpyController != null)
            {
                MyWiSpyController.DevFinderStartFreq = e.MyStartFreqIndex;
                MyWiSpyController.DevFinderStopFreq = e.MyStopFreqIndex;
            }

            if (DeviceFinderChangedEvent != null)
            {
                DeviceFinderChangedEvent(this, e);
            }
        }

        public void Close()
        {
            // Disposes only the two child views; event subscriptions and the rest of the control
            // are left for Dispose.
            if (MyDensityView != null)
                MyDensityView.Dispose();

            if (MyWaterfallView != null)
                MyWaterfallView.Dispose();
        }

        /// <summary>
        /// Hides rather than overrides Component.Dispose, so it runs only when called through an
        /// OverviewUnit-typed reference; a call through Control or IDisposable goes straight to
        /// Dispose(bool) and skips these unsubscriptions.
        /// </summary>
        public new void Dispose()
        {
            this.MyDensityView.XAxisLabelChangedEvent -= XAxisLabelChanged;
            this.MyWaterfallView.XAxisLabelChangedEvent -= XAxisLabelChanged;
            base.Dispose();
        }

        public override string DisplayedName
        {
            get { return "OverviewUnit"; }
        }

        public override bool IsReportable()
        {
            return true;
        }

        public override void SwitchXAxisStyle(XAxisStylesEnum style)
        {
            // Applied to both views together so their frequency axes keep the same style.
            MyDensityView.XAxisStyle = style;
            MyWaterfallView.XAxisStyle = style;
        }

        public override string ReportText
        {
            get
            {
                return "Chanalyzer 2 displays live density and time data in the survey view.  Use this view to have a general idea of RF activity in your local area.  This view provides these important functions.  Live RF activity such as Wi-Fi, Bluetooth, and microwave blocks.  Which Wi-Fi APs have a strong level in your area.  RF level of interferers over time.\n\n" +
                       "Software Recommendation: Set the data log speed to 5 minutes to keep recordings to a minimum and provide more accurate averaging.\n\n" +
                       "Windows Note: If you move any window from on top of Chanalyzer 2, it will cause the views to reset.\n\n";
            }
        }
    }
}
