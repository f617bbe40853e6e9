/*
 * Hosts an OutlineView that fills this control, connects it to a WiSpyController and supplies the
 * eleven toolbar items shown with it. Each non-null assignment of the controller builds network
 * and Zigbee channel collections over the controller's frequency range, hands the view to the
 * controller, then builds the legend labels and the two pairs of adjustment buttons. Those buttons
 * change application settings directly and rewrite their own labels. Report images and x-axis
 * style are passed on to the OutlineView.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.ComponentModel;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.Properties;

using static RalnoVan.ApplicationText;

namespace RalnoVan.View {
    public sealed class OutlineUnit : ChanalyzerBaseView {

        private WiSpyController _myWiSpyController;
        private IContainer components;
        private OutlineView MyOutlineView;
        private ToolStripButton LowDensityIgnoreDecreaseButton;
        private ToolStripButton LowDensityIgnoreIncreaseButton;
        private ToolStripLabel LowDensityIgnoreLabel;
        private ToolStripButton NoiseFloorGapDecreaseButton;
        private ToolStripButton NoiseFloorGapIncreaseButton;
        private ToolStripLabel NoiseFloorGapLabel;

        /// <summary>
        /// Sized for exactly what CreateMenuItems fills: slot 0 is the legend maximum, 1 the legend
        /// image, 2 the legend minimum, 3 a separator, 4 to 6 the noise floor gap controls, 7 a
        /// separator and 8 to 10 the low density controls.
        /// </summary>
        private readonly ToolStripItem[] _myMenuItems = new ToolStripItem[11];

        public OutlineUnit() {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so MyOutlineView exists before the
        /// setter's setup uses it.
        /// </summary>
        public OutlineUnit(WiSpyController wispyController) : this() {
            MyWiSpyController = wispyController;
        }

        public WiSpyController MyWiSpyController {
            get { return _myWiSpyController; }
            // A null value is stored, but items and wiring from an earlier controller are left in
            // place; each non-null value repeats the full setup and replaces every slot in the
            // item array.
            set {
                _myWiSpyController = value;
                if (_myWiSpyController != null) {
                    InitControllerConnection();
                }
            }
        }

        public override ToolStripItem[] MyMenuItems {
            get { return _myMenuItems; }
        }

        public override bool AddToCollection {
            get { return false; }
        }

        /// <summary>
        /// MyOutlineView comes from InitializeComponent, so this setup needs a constructed control;
        /// CreateMenuItems runs last and stores its legend labels on the same view just handed to
        /// the controller.
        /// </summary>
        private void InitControllerConnection() {
            var myChannelFactory = new ChannelFactory(MyWiSpyController.MinFrequencyMhz,
                MyWiSpyController.MaxFrequencyMhz);
            MyOutlineView.NetworkChannels = myChannelFactory.BuildNetworkCollection(new Collection<Channel>());
            MyOutlineView.ZigbeeChannels = myChannelFactory.BuildZigbeeCollection(new Collection<Channel>());
            MyWiSpyController.MyOutlineView = MyOutlineView;
            CreateMenuItems();
        }

        /// <summary>
        /// Disposes only the inner view; this unit itself is not disposed here.
        /// </summary>
        public void Close() {
            if (MyOutlineView != null) {
                MyOutlineView.Dispose();
            }
        }

        /// <summary>
        /// The click handlers are detached before the base disposal runs. Without a controller
        /// CreateMenuItems never created the buttons, and only the base disposal runs.
        /// </summary>
        public void Dispose() {
            // All four buttons are assigned in the same CreateMenuItems run, so checking one
            // covers the others.
            if (NoiseFloorGapDecreaseButton != null) {
                NoiseFloorGapDecreaseButton.Click -= NoiseFloorGapDecreaseButton_Click;
                NoiseFloorGapIncreaseButton.Click -= NoiseFloorGapIncreaseButton_Click;
                LowDensityIgnoreDecreaseButton.Click -= LowDensityIgnoreDecreaseButton_Click;
                LowDensityIgnoreIncreaseButton.Click -= LowDensityIgnoreIncreaseButton_Click;
            }
            base.Dispose();
        }

        /// <summary>
        /// At exactly 0 the click does nothing. The label uses F2, so a threshold of 0.004 shows
        /// 0.00 yet is still positive; a further click takes it to 0 through the clamp below.
        /// </summary>
        private void LowDensityIgnoreDecreaseButton_Click(object sender, EventArgs e) {
            if (RalnoVan.Properties.Settings.Default.OutlineLowDensityIgnoreThreshold > 0f) {
                // A rounding remainder below one step goes to zero, not below it.
                RalnoVan.Properties.Settings.Default.OutlineLowDensityIgnoreThreshold = Math.Max(0f, RalnoVan.Properties.Settings.Default.OutlineLowDensityIgnoreThreshold - .01f);
                LowDensityIgnoreLabel.Text = $"{LowDensityIgnoreText}{RalnoVan.Properties.Settings.Default.OutlineLowDensityIgnoreThreshold:F2}";
            }
        }

        /// <summary>
        /// There is no upper limit, and each step is a float addition, so small rounding errors can
        /// build up; the F2 label hides them.
        /// </summary>
        private void LowDensityIgnoreIncreaseButton_Click(object sender, EventArgs e) {
            RalnoVan.Properties.Settings.Default.OutlineLowDensityIgnoreThreshold += .01f;
            LowDensityIgnoreLabel.Text = $"{LowDensityIgnoreText}{RalnoVan.Properties.Settings.Default.OutlineLowDensityIgnoreThreshold:F2}";
        }

        /// <summary>
        /// No lower limit is applied here: from 0 one click gives -1, and the label shows the whole
        /// value.
        /// </summary>
        private void NoiseFloorGapDecreaseButton_Click(object sender, EventArgs e) {
            RalnoVan.Properties.Settings.Default.OutlineNoiseFloorGap -= 1;
            NoiseFloorGapLabel.Text = $"{NoiseFloorGapText}{RalnoVan.Properties.Settings.Default.OutlineNoiseFloorGap}";
        }

        /// <summary>
        /// One unit per click with no upper limit; the label is rebuilt from the stored setting,
        /// not from a local copy.
        /// </summary>
        private void NoiseFloorGapIncreaseButton_Click(object sender, EventArgs e) {
            RalnoVan.Properties.Settings.Default.OutlineNoiseFloorGap += 1;
            NoiseFloorGapLabel.Text = $"{NoiseFloorGapText}{RalnoVan.Properties.Settings.Default.OutlineNoiseFloorGap}";
        }

        /// <summary>
        /// The order of these steps fixes both the toolbar layout and the slot numbers listed on
        /// the item array.
        /// </summary>
        private void CreateMenuItems() {
            var menuItemIndex = 0;

            // AutoSize is off with a fixed width of 60, so the label does not resize when the view
            // later changes its text.
            MyOutlineView.LegendMaxLabel = new ToolStripLabel(EmptyMaxValuesString) {
                Alignment = ToolStripItemAlignment.Right,
                AutoSize = false,
                Width = 60,
            };
            MyMenuItems[menuItemIndex++] = MyOutlineView.LegendMaxLabel;

            // The label is sized to the bitmap's own width, and with scaling set to None the
            // legend image is drawn at its native size.
            MyOutlineView.LegendImageLabel = new ToolStripLabel(ResourceService.GetBitmap("Legend5.png")) {
                AutoSize = false,
            };
            MyOutlineView.LegendImageLabel.Width = MyOutlineView.LegendImageLabel.Image.Width;
            MyOutlineView.LegendImageLabel.ImageScaling = ToolStripItemImageScaling.None;
            MyOutlineView.LegendImageLabel.Alignment = ToolStripItemAlignment.Right;
            MyMenuItems[menuItemIndex++] = MyOutlineView.LegendImageLabel;

            MyOutlineView.LegendMinLabel = new ToolStripLabel(EmptyMinValuesString) {
                Alignment = ToolStripItemAlignment.Right,
            };
            MyMenuItems[menuItemIndex++] = MyOutlineView.LegendMinLabel;
            MyMenuItems[menuItemIndex++] = new ToolStripSeparator();

            NoiseFloorGapLabel = new ToolStripLabel($"{NoiseFloorGapText}{RalnoVan.Properties.Settings.Default.OutlineNoiseFloorGap}");
            MyMenuItems[menuItemIndex++] = NoiseFloorGapLabel;
            NoiseFloorGapDecreaseButton = new ToolStripButton("-");
            NoiseFloorGapDecreaseButton.Click += NoiseFloorGapDecreaseButton_Click;
            MyMenuItems[menuItemIndex++] = NoiseFloorGapDecreaseButton;
            NoiseFloorGapIncreaseButton = new ToolStripButton("+");
            NoiseFloorGapIncreaseButton.Click += NoiseFloorGapIncreaseButton_Click;
            MyMenuItems[menuItemIndex++] = NoiseFloorGapIncreaseButton;
            MyMenuItems[menuItemIndex++] = new ToolStripSeparator();

            LowDensityIgnoreLabel = new ToolStripLabel($"{LowDensityIgnoreText}{RalnoVan.Properties.Settings.Default.OutlineLowDensityIgnoreThreshold:F2}");
            MyMenuItems[menuItemIndex++] = LowDensityIgnoreLabel;
            LowDensityIgnoreDecreaseButton = new ToolStripButton("-");
            LowDensityIgnoreDecreaseButton.Click += LowDensityIgnoreDecreaseButton_Click;
            MyMenuItems[menuItemIndex++] = LowDensityIgnoreDecreaseButton;
            LowDensityIgnoreIncreaseButton = new ToolStripButton("+");
            LowDensityIgnoreIncreaseButton.Click += LowDensityIgnoreIncreaseButton_Click;
            // No increment, because this is the last slot, index 10; adding one more item without
            // enlarging the array would throw IndexOutOfRangeException.
            MyMenuItems[menuItemIndex] = LowDensityIgnoreIncreaseButton;
        }

        public override bool IsReportable() {
            return true;
        }

        public override string DisplayedName {
            get { return OutlineTitle; }
        }

        /// <summary>
        /// The unit keeps no axis state of its own; the view holds it.
        /// </summary>
        public override void SwitchXAxisStyle(XAxisStylesEnum style) {
            MyOutlineView.XAxisStyle = style;
        }

        /// <summary>
        /// The size, colour scheme and axis visibility are passed to the view unchanged, and the
        /// view's image is returned as is.
        /// </summary>
        public override Image GetReportImage(bool xAxisVisible, ColorScheme printScheme, int w, int h) {
            return MyOutlineView.GetReportImage(xAxisVisible, printScheme, w, h);
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // InitializeComponent never assigns components, so it is null unless other code sets
            // it.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.MyOutlineView = new RalnoVan.View.OutlineView();
            this.SuspendLayout();
            // 
            // MyOutlineView
            // 
            this.MyOutlineView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(10)))), ((int)(((byte)(10)))));
            this.MyOutlineView.Cursor = System.Windows.Forms.Cursors.Default;
            this.MyOutlineView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyOutlineView.LegendImageLabel = null;
            this.MyOutlineView.LegendMaxLabel = null;
            this.MyOutlineView.LegendMinLabel = null;
            this.MyOutlineView.Location = new System.Drawing.Point(0, 0);
            this.MyOutlineView.Margin = new System.Windows.Forms.Padding(0);
            this.MyOutlineView.MaxStepDensity = 0F;
            this.MyOutlineView.MyDataCeiling = 256;
            this.MyOutlineView.MyNoiseFloor = 0;
            this.MyOutlineView.MyDensityOutlineCreator = null;
            this.MyOutlineView.MyTransmitterCollection = null;
            this.MyOutlineView.Name = "MyOutlineView";
            this.MyOutlineView.NetworkChannels = null;
            this.MyOutlineView.Padding = new System.Windows.Forms.Padding(5);
            this.MyOutlineView.Size = new System.Drawing.Size(731, 190);
            this.MyOutlineView.TabIndex = 1;
            this.MyOutlineView.XAxisVisible = true;
            this.MyOutlineView.ZigbeeChannels = null;
            // 
            // OutlineUnit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.MyOutlineView);
            this.ForeColor = System.Drawing.Color.LimeGreen;
            this.Name = "OutlineUnit";
            this.Size = new System.Drawing.Size(731, 190);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
