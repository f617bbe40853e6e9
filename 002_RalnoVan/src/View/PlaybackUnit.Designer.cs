using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalnoVan.Properties;

namespace RalnoVan.View
{
	sealed partial class PlaybackUnit
	{
		private IContainer components;

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RalnoVan.View.PlaybackUnit));
			this.lockImageList = new System.Windows.Forms.ImageList(this.components);
			this.play2xImageList = new System.Windows.Forms.ImageList(this.components);
			this.cartoucheImageList = new System.Windows.Forms.ImageList(this.components);
			this.pauseImageList = new System.Windows.Forms.ImageList(this.components);
			this.rewindImageList = new System.Windows.Forms.ImageList(this.components);
			this.playImageList = new System.Windows.Forms.ImageList(this.components);
			this.footerStartTimeLabel = new System.Windows.Forms.Label();
			this.footerEndTimeLabel = new System.Windows.Forms.Label();
			this.ToolPanel = new System.Windows.Forms.Panel();
			this.myPlayTrackBar = new RalnoVan.View.PlayTrackBar();
			this.ToolPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// rewindButton
			// 
			this.rewindButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.rewindButton.FlatAppearance.BorderSize = 0;
			this.rewindButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.rewindButton.ImageIndex = 0;
			this.rewindButton.ImageList = this.rewindImageList;
			this.rewindButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rewindButton.Location = new System.Drawing.Point(292, 0);
			this.rewindButton.Size = new System.Drawing.Size(34, 47);
			this.rewindButton.TabIndex = 60;
			this.rewindButton.Text = "";
			// 
			// pauseButton
			// 
			this.pauseButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.pauseButton.FlatAppearance.BorderSize = 0;
			this.pauseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.pauseButton.ImageIndex = 0;
			this.pauseButton.ImageList = this.pauseImageList;
			this.pauseButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pauseButton.Location = new System.Drawing.Point(326, 0);
			this.pauseButton.Size = new System.Drawing.Size(28, 47);
			this.pauseButton.TabIndex = 59;
			this.pauseButton.Text = "";
			// 
			// playButton
			// 
			this.playButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.playButton.FlatAppearance.BorderSize = 0;
			this.playButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.playButton.ImageIndex = 1;
			this.playButton.ImageList = this.playImageList;
			this.playButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.playButton.Location = new System.Drawing.Point(354, 0);
			this.playButton.Size = new System.Drawing.Size(28, 47);
			this.playButton.TabIndex = 58;
			this.playButton.Text = "";
			// 
			// fastButton
			// 
			this.fastButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.fastButton.FlatAppearance.BorderSize = 0;
			this.fastButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.fastButton.ImageIndex = 0;
			this.fastButton.ImageList = this.play2xImageList;
			this.fastButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.fastButton.Location = new System.Drawing.Point(382, 0);
			this.fastButton.Size = new System.Drawing.Size(41, 47);
			this.fastButton.TabIndex = 57;
			this.fastButton.Text = "";
			// 
			// DecreaseTimeButton
			// 
			this.DecreaseTimeButton.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Right));
			this.DecreaseTimeButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.DecreaseTimeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.DecreaseTimeButton.FlatAppearance.BorderSize = 0;
			this.DecreaseTimeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int) (((byte) (120)))), ((int) (((byte) (120)))), ((int) (((byte) (120)))));
			this.DecreaseTimeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int) (((byte) (60)))), ((int) (((byte) (60)))), ((int) (((byte) (60)))));
			this.DecreaseTimeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.DecreaseTimeButton.Image = global::RalnoVan.Properties.Resources.minus_16_on;
			this.DecreaseTimeButton.Location = new System.Drawing.Point(117, 11);
			this.DecreaseTimeButton.Margin = new System.Windows.Forms.Padding(0);
			this.DecreaseTimeButton.Size = new System.Drawing.Size(12, 12);
			this.DecreaseTimeButton.TabIndex = 0;
			this.DecreaseTimeButton.Text = "";
			// 
			// IncreaseTimeButton
			// 
			this.IncreaseTimeButton.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Right));
			this.IncreaseTimeButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.IncreaseTimeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.IncreaseTimeButton.FlatAppearance.BorderSize = 0;
			this.IncreaseTimeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int) (((byte) (120)))), ((int) (((byte) (120)))), ((int) (((byte) (120)))));
			this.IncreaseTimeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int) (((byte) (60)))), ((int) (((byte) (60)))), ((int) (((byte) (60)))));
			this.IncreaseTimeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.IncreaseTimeButton.Image = global::RalnoVan.Properties.Resources.plus_16_on;
			this.IncreaseTimeButton.Location = new System.Drawing.Point(117, -1);
			this.IncreaseTimeButton.Margin = new System.Windows.Forms.Padding(0);
			this.IncreaseTimeButton.Size = new System.Drawing.Size(12, 12);
			this.IncreaseTimeButton.TabIndex = 1;
			this.IncreaseTimeButton.Text = "";
			// 
			// autoTimeSpanCheckBox
			// 
			this.autoTimeSpanCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Right));
			this.autoTimeSpanCheckBox.BackColor = System.Drawing.Color.Transparent;
			this.autoTimeSpanCheckBox.Font = new System.Drawing.Font(EncodedStrings.Get(9237), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)), false);
			this.autoTimeSpanCheckBox.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (64)))), ((int) (((byte) (64)))), ((int) (((byte) (64)))));
			this.autoTimeSpanCheckBox.Location = new System.Drawing.Point(138, 3);
			this.autoTimeSpanCheckBox.Size = new System.Drawing.Size(49, 17);
			this.autoTimeSpanCheckBox.TabIndex = 70;
			this.autoTimeSpanCheckBox.Text = EncodedStrings.Get(9934);
			this.autoTimeSpanCheckBox.UseVisualStyleBackColor = false;
			// 
			// TimeSpanLabel
			// 
			this.TimeSpanLabel.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Right));
			this.TimeSpanLabel.BackColor = System.Drawing.Color.Transparent;
			this.TimeSpanLabel.Font = new System.Drawing.Font(EncodedStrings.Get(9237), 8.25f);
			this.TimeSpanLabel.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (64)))), ((int) (((byte) (64)))), ((int) (((byte) (64)))));
			this.TimeSpanLabel.Location = new System.Drawing.Point(4, 2);
			this.TimeSpanLabel.Size = new System.Drawing.Size(77, 13);
			this.TimeSpanLabel.TabIndex = 2;
			this.TimeSpanLabel.Text = EncodedStrings.Get(9943);
			this.TimeSpanLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lockImageList
			// 
			this.lockImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("lockImageList.ImageStream")));
			this.lockImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.lockImageList.Images.SetKeyName(0, EncodedStrings.Get(10021));
			this.lockImageList.Images.SetKeyName(1, EncodedStrings.Get(10062));
			// 
			// play2xImageList
			// 
			this.play2xImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("play2xImageList.ImageStream")));
			this.play2xImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.play2xImageList.Images.SetKeyName(0, EncodedStrings.Get(10162));
			this.play2xImageList.Images.SetKeyName(1, EncodedStrings.Get(10183));
			// 
			// cartoucheImageList
			// 
			this.cartoucheImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("cartoucheImageList.ImageStream")));
			this.cartoucheImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.cartoucheImageList.Images.SetKeyName(0, EncodedStrings.Get(10263));
			// 
			// pauseImageList
			// 
			this.pauseImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("pauseImageList.ImageStream")));
			this.pauseImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.pauseImageList.Images.SetKeyName(0, EncodedStrings.Get(10355));
			this.pauseImageList.Images.SetKeyName(1, EncodedStrings.Get(10382));
			// 
			// rewindImageList
			// 
			this.rewindImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("rewindImageList.ImageStream")));
			this.rewindImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.rewindImageList.Images.SetKeyName(0, EncodedStrings.Get(10462));
			this.rewindImageList.Images.SetKeyName(1, EncodedStrings.Get(10495));
			// 
			// playImageList
			// 
			this.playImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("playImageList.ImageStream")));
			this.playImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.playImageList.Images.SetKeyName(0, EncodedStrings.Get(10577));
			this.playImageList.Images.SetKeyName(1, EncodedStrings.Get(10602));
			// 
			// footerStartTimeLabel
			// 
			this.footerStartTimeLabel.BackColor = System.Drawing.Color.Transparent;
			this.footerStartTimeLabel.Dock = System.Windows.Forms.DockStyle.Left;
			this.footerStartTimeLabel.Font = new System.Drawing.Font(EncodedStrings.Get(9237), 8.25f);
			this.footerStartTimeLabel.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (64)))), ((int) (((byte) (64)))), ((int) (((byte) (64)))));
			this.footerStartTimeLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.footerStartTimeLabel.ImageKey = EncodedStrings.Get(10263);
			this.footerStartTimeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.footerStartTimeLabel.Location = new System.Drawing.Point(0, 22);
			this.footerStartTimeLabel.Margin = new System.Windows.Forms.Padding(0);
			this.footerStartTimeLabel.Name = EncodedStrings.Get(10625);
			this.footerStartTimeLabel.Size = new System.Drawing.Size(126, 25);
			this.footerStartTimeLabel.TabIndex = 61;
			this.footerStartTimeLabel.Text = EncodedStrings.Get(10666);
			// 
			// footerEndTimeLabel
			// 
			this.footerEndTimeLabel.BackColor = System.Drawing.Color.Transparent;
			this.footerEndTimeLabel.Dock = System.Windows.Forms.DockStyle.Right;
			this.footerEndTimeLabel.Font = new System.Drawing.Font(EncodedStrings.Get(9237), 8.25f);
			this.footerEndTimeLabel.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (64)))), ((int) (((byte) (64)))), ((int) (((byte) (64)))));
			this.footerEndTimeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.footerEndTimeLabel.Location = new System.Drawing.Point(172, 22);
			this.footerEndTimeLabel.Margin = new System.Windows.Forms.Padding(0);
			this.footerEndTimeLabel.Name = EncodedStrings.Get(10687);
			this.footerEndTimeLabel.Size = new System.Drawing.Size(120, 25);
			this.footerEndTimeLabel.TabIndex = 62;
			this.footerEndTimeLabel.Text = EncodedStrings.Get(10724);
			this.footerEndTimeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ToolPanel
			// 
			this.ToolPanel.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Top));
			this.ToolPanel.BackColor = System.Drawing.Color.Transparent;
			this.ToolPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.ToolPanel.Controls.Add(this.autoTimeSpanCheckBox);
			this.ToolPanel.Controls.Add(this.DecreaseTimeButton);
			this.ToolPanel.Controls.Add(this.IncreaseTimeButton);
			this.ToolPanel.Controls.Add(this.TimeSpanLabel);
			this.ToolPanel.Location = new System.Drawing.Point(51, 21);
			this.ToolPanel.Name = EncodedStrings.Get(10741);
			this.ToolPanel.Size = new System.Drawing.Size(191, 22);
			this.ToolPanel.TabIndex = 63;
			// 
			// myPlayTrackBar
			// 
			this.myPlayTrackBar.AutoSize = true;
			this.myPlayTrackBar.BackColor = System.Drawing.Color.Transparent;
			this.myPlayTrackBar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.myPlayTrackBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.myPlayTrackBar.Font = new System.Drawing.Font(EncodedStrings.Get(10760), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)), false);
			this.myPlayTrackBar.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (123)))), ((int) (((byte) (125)))), ((int) (((byte) (123)))));
			this.myPlayTrackBar.HighlightAccentColor = System.Drawing.Color.Pink;
			this.myPlayTrackBar.HighlightColor = System.Drawing.Color.Red;
			this.myPlayTrackBar.Location = new System.Drawing.Point(0, 0);
			this.myPlayTrackBar.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.myPlayTrackBar.Name = EncodedStrings.Get(10775);
			this.myPlayTrackBar.Padding = new System.Windows.Forms.Padding(8, 4, 8, 4);
			this.myPlayTrackBar.Size = new System.Drawing.Size(292, 22);
			this.myPlayTrackBar.TabIndex = 44;
			this.myPlayTrackBar.TrackerColor = System.Drawing.Color.LimeGreen;
			this.myPlayTrackBar.TrackerSize = new System.Drawing.Size(8, 14);
			this.myPlayTrackBar.TrackLineAccentColor = System.Drawing.Color.WhiteSmoke;
			this.myPlayTrackBar.TrackLineColor = System.Drawing.SystemColors.ControlDarkDark;
			this.myPlayTrackBar.TrackLineHeight = 8;
			this.myPlayTrackBar.TrackLineThickness = 4;
			// 
			// PlaybackUnit
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.ToolPanel);
			this.Controls.Add(this.footerEndTimeLabel);
			this.Controls.Add(this.footerStartTimeLabel);
			this.Controls.Add(this.myPlayTrackBar);
			this.Name = EncodedStrings.Get(10804);
			this.Size = new System.Drawing.Size(423, 47);
			this.Controls.SetChildIndex(this.fastButton, 0);
			this.Controls.SetChildIndex(this.playButton, 0);
			this.Controls.SetChildIndex(this.pauseButton, 0);
			this.Controls.SetChildIndex(this.rewindButton, 0);
			this.Controls.SetChildIndex(this.myPlayTrackBar, 0);
			this.Controls.SetChildIndex(this.footerStartTimeLabel, 0);
			this.Controls.SetChildIndex(this.footerEndTimeLabel, 0);
			this.Controls.SetChildIndex(this.ToolPanel, 0);
			this.ToolPanel.ResumeLayout(false);
			this.ToolPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion InitializeComponent

		#region private-controls

		private ImageList lockImageList;
		private ImageList play2xImageList;
		private ImageList cartoucheImageList;
		private ImageList pauseImageList;
		private ImageList rewindImageList;
		private ImageList playImageList;
		public PlayTrackBar myPlayTrackBar;
		private Label footerStartTimeLabel;
		private Label footerEndTimeLabel;
		#endregion private-controls
		private Panel ToolPanel;
	}
}
