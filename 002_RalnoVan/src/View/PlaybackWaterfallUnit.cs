/*
 * A user control that pairs a playback waterfall view with transport buttons and a time-span
 * readout, keeping them in step with the shared data player. Assigning a controller hands it the
 * embedded view and subscribes to the data player's time-span and command events; replacing or
 * clearing it unhooks those events, clears the view and detaches the old controller. Time-span
 * changes may arrive off the UI thread and are marshalled back before the label, auto checkbox and
 * view are refreshed. The button-state overrides recolor the view's data window outline: yellow
 * when paused, lime green otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalnoVan.Properties;
using RalnoVan.Controller;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace RalnoVan.View
{
    public sealed class PlaybackWaterfallUnit : PlaybackControl
    {
        /// <summary>
        /// Backing field for the controller; null until one is assigned.
        /// </summary>
        private WiSpyController _myWiSpyController;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel buttonPanel;
        private System.Windows.Forms.ImageList rewindImageList;
        private System.Windows.Forms.ImageList pauseImageList;
        private System.Windows.Forms.ImageList playImageList;
        private System.Windows.Forms.ImageList play2xImageList;
        private PlaybackWaterfallView MyPlaybackWaterfallView;
        private System.Windows.Forms.Panel ToolPanel;
        private System.Windows.Forms.Panel toolBackgroundPanel;
        private System.Windows.Forms.ImageList allTimeImageList;

        public delegate void TimeSpanAlteredHandler(object sender, System.EventArgs e);

        /// <summary>
        /// InitializeComponent must run first, because Initialize and the color lines use the
        /// controls it creates; the scheme colors then replace the designer's lime green.
        /// </summary>
        public PlaybackWaterfallUnit()
        {
            InitializeComponent();

            Initialize();

            TimeSpanLabel.ForeColor = ColorSchemes.Instance.MyDisplayScheme.LabelForeColor;
            autoTimeSpanCheckBox.ForeColor = ColorSchemes.Instance.MyDisplayScheme.LabelForeColor;
        }

        public PlaybackWaterfallUnit(WiSpyController wispyController)
            : this()
        {
            // Goes through the property setter so the controller receives the view and the events
            // get connected.
            MyWiSpyController = wispyController;
        }

        [Browsable(false)]
        public WiSpyController MyWiSpyController
        {
            get
            {
                return _myWiSpyController;
            }
            set
            {
                // When a controller is replaced, the events are disconnected before ConnectEvents
                // runs again, so assigning twice does not leave duplicate handlers.
                if (value != null)
                {
                    if (_myWiSpyController != null)
                    {
                        DisconnectEvents();

                        MyPlaybackWaterfallView.ClearView();

                        // As when the controller is cleared, the old one stops feeding this
                        // waterfall.
                        _myWiSpyController.MyPlaybackWaterfallView = null;
                    }

                    _myWiSpyController = value;

                    MyWiSpyController.MyPlaybackWaterfallView = MyPlaybackWaterfallView;

                    ConnectEvents();
                }
                else
                {
                    // Runs even when no controller was ever set.
                    DisconnectEvents();

                    if (_myWiSpyController != null)
                    {
                        MyPlaybackWaterfallView.ClearView();

                        _myWiSpyController.MyPlaybackWaterfallView = null;
                    }

                    _myWiSpyController = value;
                }
            }
        }

        public void DataWindow_TimeSpanAlteredEvent(object sender, EventArgs e)
        {
            // Invoke blocks until the UI thread has re-entered this same method.
            if (this.InvokeRequired)
            {
                TimeSpanAlteredHandler d = new TimeSpanAlteredHandler(DataWindow_TimeSpanAlteredEvent);
                try
                {
                    // If the control is disposed while the event is in flight, the update is
                    // dropped instead of throwing into the data player.
                    this.Invoke(d, new object[] { sender, e });
                }
                catch (ObjectDisposedException)
                {
                }

            }
            else
            {
                // The values come from the singleton and the saved settings, not from the event
                // args.
                TimeSpanLabel.Text = FormattedTimeSpanString(DataPlayer.Instance.MyDataWindow.MyTimeSpan);
                autoTimeSpanCheckBox.Checked = Settings.Default.AutoMode;

                //redraw
                MyPlaybackWaterfallView.Invalidate();
            }
        }

        protected override void SetButtonState_Pause()
        {
            base.SetButtonState_Pause();

            // Only the pause state repaints at once; the other states leave the new outline color
            // to the next redraw.
            MyPlaybackWaterfallView.DataWindowOutlineColor = Color.FromArgb(200, 200, 0);
            MyPlaybackWaterfallView.Invalidate();
        }

        protected override void SetButtonState_Play()
        {
            base.SetButtonState_Play();

            MyPlaybackWaterfallView.DataWindowOutlineColor = Color.LimeGreen;
        }

        protected override void SetButtonState_Rewind()
        {
            base.SetButtonState_Rewind();

            MyPlaybackWaterfallView.DataWindowOutlineColor = Color.LimeGreen;
        }

        protected override void SetButtonState_FastForward()
        {
            base.SetButtonState_FastForward();

            MyPlaybackWaterfallView.DataWindowOutlineColor = Color.LimeGreen;
        }

        private void Initialize()
        {
            MyPlaybackWaterfallView.ScaleToCurrentData = true;

            MyPlaybackWaterfallView.XAxisStyle = XAxisStylesEnum.None;

            autoTimeSpanCheckBox.Checked = Settings.Default.AutoMode;

            // In auto mode the manual +/- buttons are disabled.
            IncreaseTimeButton.Enabled = DecreaseTimeButton.Enabled = !Settings.Default.AutoMode;

            // In auto mode the label starts at 10 seconds whatever is saved; otherwise it shows
            // Settings.Default.TimeSpan.
            TimeSpanLabel.Text = FormattedTimeSpanString(autoTimeSpanCheckBox.Checked ? TimeSpan.FromSeconds(10) : Settings.Default.TimeSpan);
        }

        public void ConnectEvents()
        {
            // Each call adds another subscription, so calls must be paired with DisconnectEvents.
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent += new EventHandler<TimeSpanAlteredEventArgs>(DataWindow_TimeSpanAlteredEvent);
            DataPlayer.Instance.CommandChangedEvent += new EventHandler<CommandChangedEventArgs>(DataPlayer_CommandChangedEvent);
        }


        public void DisconnectEvents()
        {
            // A newly created delegate still removes the earlier one, because delegates compare
            // equal by target and method.
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent -= new EventHandler<TimeSpanAlteredEventArgs>(DataWindow_TimeSpanAlteredEvent);
            DataPlayer.Instance.CommandChangedEvent -= new EventHandler<CommandChangedEventArgs>(DataPlayer_CommandChangedEvent);
        }

        /// <summary>
        /// Explicit dispose of various drawing resources.
        /// </summary>
        /// 
        public new void Dispose()
        {
            // Because this is declared with new, it runs only when called through a
            // PlaybackWaterfallUnit reference. It disposes the view and saves settings before the
            // base Dispose, which reaches Dispose(bool) below.
            if (MyPlaybackWaterfallView != null)
                MyPlaybackWaterfallView.Dispose();

            Settings.Default.Save();

            base.Dispose();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the image lists created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The data player and its window are long-lived singletons, so their handlers are
            // removed here too.
            if (disposing)
                DisconnectEvents();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaybackWaterfallUnit));
            this.rewindImageList = new System.Windows.Forms.ImageList(this.components);
            this.pauseImageList = new System.Windows.Forms.ImageList(this.components);
            this.playImageList = new System.Windows.Forms.ImageList(this.components);
            this.play2xImageList = new System.Windows.Forms.ImageList(this.components);
            this.ToolPanel = new System.Windows.Forms.Panel();
            this.allTimeImageList = new System.Windows.Forms.ImageList(this.components);
            this.MyPlaybackWaterfallView = new RalnoVan.View.PlaybackWaterfallView();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.toolBackgroundPanel = new System.Windows.Forms.Panel();
            this.ToolPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.toolBackgroundPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // rewindButton
            // 
            this.rewindButton.FlatAppearance.BorderSize = 0;
            this.rewindButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(120)))), ((int)(((byte)(120)))));
            this.rewindButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.rewindButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rewindButton.ImageIndex = 1;
            this.rewindButton.ImageList = this.rewindImageList;
            this.rewindButton.Location = new System.Drawing.Point(52, 0);
            this.rewindButton.Size = new System.Drawing.Size(46, 24);
            this.rewindButton.TabIndex = 68;
            // 
            // pauseButton
            // 
            this.pauseButton.FlatAppearance.BorderSize = 0;
            this.pauseButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(120)))), ((int)(((byte)(120)))));
            this.pauseButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.pauseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pauseButton.ImageIndex = 1;
            this.pauseButton.ImageList = this.pauseImageList;
            this.pauseButton.Location = new System.Drawing.Point(98, 0);
            this.pauseButton.Size = new System.Drawing.Size(31, 24);
            this.pauseButton.TabIndex = 67;
            // 
            // playButton
            // 
            this.playButton.FlatAppearance.BorderSize = 0;
            this.playButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(120)))), ((int)(((byte)(120)))));
            this.playButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.playButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.playButton.ImageIndex = 1;
            this.playButton.ImageList = this.playImageList;
            this.playButton.Location = new System.Drawing.Point(129, 0);
            this.playButton.Size = new System.Drawing.Size(31, 24);
            this.playButton.TabIndex = 65;
            // 
            // fastButton
            // 
            this.fastButton.FlatAppearance.BorderSize = 0;
            this.fastButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(120)))), ((int)(((byte)(120)))));
            this.fastButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.fastButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.fastButton.ImageIndex = 1;
            this.fastButton.ImageList = this.play2xImageList;
            this.fastButton.Location = new System.Drawing.Point(160, 0);
            this.fastButton.Size = new System.Drawing.Size(46, 24);
            this.fastButton.TabIndex = 66;
            // 
            // DecreaseTimeButton
            // 
            this.DecreaseTimeButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DecreaseTimeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DecreaseTimeButton.FlatAppearance.BorderSize = 0;
            this.DecreaseTimeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(120)))), ((int)(((byte)(120)))));
            this.DecreaseTimeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.DecreaseTimeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DecreaseTimeButton.Image = global::RalnoVan.Properties.Resources.minus_16_on;
            this.DecreaseTimeButton.Location = new System.Drawing.Point(147, 18);
            this.DecreaseTimeButton.Margin = new System.Windows.Forms.Padding(0);
            this.DecreaseTimeButton.Size = new System.Drawing.Size(12, 12);
            this.DecreaseTimeButton.TabIndex = 0;
            // 
            // IncreaseTimeButton
            // 
            this.IncreaseTimeButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.IncreaseTimeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.IncreaseTimeButton.FlatAppearance.BorderSize = 0;
            this.IncreaseTimeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(120)))), ((int)(((byte)(120)))));
            this.IncreaseTimeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.IncreaseTimeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.IncreaseTimeButton.Image = global::RalnoVan.Properties.Resources.plus_16_on;
            this.IncreaseTimeButton.Location = new System.Drawing.Point(147, 5);
            this.IncreaseTimeButton.Margin = new System.Windows.Forms.Padding(0);
            this.IncreaseTimeButton.Size = new System.Drawing.Size(12, 12);
            this.IncreaseTimeButton.TabIndex = 1;
            // 
            // autoTimeSpanCheckBox
            // 
            this.autoTimeSpanCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.autoTimeSpanCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.autoTimeSpanCheckBox.ForeColor = System.Drawing.Color.LimeGreen;
            this.autoTimeSpanCheckBox.Location = new System.Drawing.Point(168, 11);
            this.autoTimeSpanCheckBox.Size = new System.Drawing.Size(49, 17);
            this.autoTimeSpanCheckBox.TabIndex = 70;
            this.autoTimeSpanCheckBox.Text = "auto";
            this.autoTimeSpanCheckBox.UseVisualStyleBackColor = false;
            // 
            // TimeSpanLabel
            // 
            this.TimeSpanLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TimeSpanLabel.BackColor = System.Drawing.Color.Transparent;
            this.TimeSpanLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.TimeSpanLabel.ForeColor = System.Drawing.Color.LimeGreen;
            this.TimeSpanLabel.Location = new System.Drawing.Point(52, 11);
            this.TimeSpanLabel.Size = new System.Drawing.Size(77, 13);
            this.TimeSpanLabel.TabIndex = 2;
            this.TimeSpanLabel.Text = "00:00:00";
            this.TimeSpanLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // rewindImageList
            // 
            this.rewindImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("rewindImageList.ImageStream")));
            this.rewindImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.rewindImageList.Images.SetKeyName(0, "Rewind2-30.ico");
            this.rewindImageList.Images.SetKeyName(1, "Rewind2On-30.ico");
            // 
            // pauseImageList
            // 
            this.pauseImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("pauseImageList.ImageStream")));
            this.pauseImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.pauseImageList.Images.SetKeyName(0, "Pause-30.ico");
            this.pauseImageList.Images.SetKeyName(1, "PauseOn-30.ico");
            // 
            // playImageList
            // 
            this.playImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("playImageList.ImageStream")));
            this.playImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.playImageList.Images.SetKeyName(0, "Play-30.ico");
            this.playImageList.Images.SetKeyName(1, "PlayOn-30.ico");
            // 
            // play2xImageList
            // 
            this.play2xImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("play2xImageList.ImageStream")));
            this.play2xImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.play2xImageList.Images.SetKeyName(0, "Play2-30.ico");
            this.play2xImageList.Images.SetKeyName(1, "PlayOn2-30.ico");
            // 
            // ToolPanel
            // 
            this.ToolPanel.BackColor = System.Drawing.Color.Black;
            this.ToolPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ToolPanel.Controls.Add(this.autoTimeSpanCheckBox);
            this.ToolPanel.Controls.Add(this.DecreaseTimeButton);
            this.ToolPanel.Controls.Add(this.IncreaseTimeButton);
            this.ToolPanel.Controls.Add(this.TimeSpanLabel);
            this.ToolPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ToolPanel.Location = new System.Drawing.Point(0, 0);
            this.ToolPanel.Name = "ToolPanel";
            this.ToolPanel.Size = new System.Drawing.Size(231, 36);
            this.ToolPanel.TabIndex = 5;
            // 
            // allTimeImageList
            // 
            this.allTimeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("allTimeImageList.ImageStream")));
            this.allTimeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.allTimeImageList.Images.SetKeyName(0, "AllTime-30.ico");
            this.allTimeImageList.Images.SetKeyName(1, "AllTimeOn-30.ico");
            // 
            // MyPlaybackWaterfallView
            // 
            this.MyPlaybackWaterfallView.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.MyPlaybackWaterfallView.BackColor = System.Drawing.Color.Black;
            this.MyPlaybackWaterfallView.Cursor = System.Windows.Forms.Cursors.Default;
            this.MyPlaybackWaterfallView.DataWindowOutlineColor = System.Drawing.Color.LimeGreen;
            this.MyPlaybackWaterfallView.DevFinderStartFreq = 0;
            this.MyPlaybackWaterfallView.DevFinderStopFreq = 0;
            this.MyPlaybackWaterfallView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyPlaybackWaterfallView.DrawTimeLabel = false;
            this.MyPlaybackWaterfallView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyPlaybackWaterfallView.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(10)))), ((int)(((byte)(10)))));
            this.MyPlaybackWaterfallView.LegendImageLabel = null;
            this.MyPlaybackWaterfallView.LegendMaxLabel = null;
            this.MyPlaybackWaterfallView.LegendMinLabel = null;
            this.MyPlaybackWaterfallView.Location = new System.Drawing.Point(0, 60);
            this.MyPlaybackWaterfallView.Margin = new System.Windows.Forms.Padding(0);
            this.MyPlaybackWaterfallView.MyDataCeiling = 168;
            this.MyPlaybackWaterfallView.MyNoiseFloor = 0;
            this.MyPlaybackWaterfallView.MyTimeSpan = System.TimeSpan.Parse("00:00:05");
            this.MyPlaybackWaterfallView.Name = "MyPlaybackWaterfallView";
            this.MyPlaybackWaterfallView.NetworkChannels = null;
            this.MyPlaybackWaterfallView.Padding = new System.Windows.Forms.Padding(5, 5, 10, 10);
            this.MyPlaybackWaterfallView.Size = new System.Drawing.Size(231, 449);
            this.MyPlaybackWaterfallView.TabIndex = 3;
            this.MyPlaybackWaterfallView.XAxisVisible = true;
            this.MyPlaybackWaterfallView.ZigbeeChannels = null;
            // 
            // buttonPanel
            // 
            this.buttonPanel.BackColor = System.Drawing.Color.Black;
            this.buttonPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonPanel.Controls.Add(this.rewindButton);
            this.buttonPanel.Controls.Add(this.pauseButton);
            this.buttonPanel.Controls.Add(this.fastButton);
            this.buttonPanel.Controls.Add(this.playButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Location = new System.Drawing.Point(0, 36);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(231, 24);
            this.buttonPanel.TabIndex = 2;
            // 
            // toolBackgroundPanel
            // 
            this.toolBackgroundPanel.Controls.Add(this.buttonPanel);
            this.toolBackgroundPanel.Controls.Add(this.ToolPanel);
            this.toolBackgroundPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolBackgroundPanel.Location = new System.Drawing.Point(0, 0);
            this.toolBackgroundPanel.Name = "toolBackgroundPanel";
            this.toolBackgroundPanel.Size = new System.Drawing.Size(231, 60);
            this.toolBackgroundPanel.TabIndex = 6;
            // 
            // PlaybackWaterfallUnit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(125)))), ((int)(((byte)(125)))));
            this.Controls.Add(this.MyPlaybackWaterfallView);
            this.Controls.Add(this.toolBackgroundPanel);
            this.Name = "PlaybackWaterfallUnit";
            this.Size = new System.Drawing.Size(231, 509);
            this.ToolPanel.ResumeLayout(false);
            this.ToolPanel.PerformLayout();
            this.buttonPanel.ResumeLayout(false);
            this.toolBackgroundPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
