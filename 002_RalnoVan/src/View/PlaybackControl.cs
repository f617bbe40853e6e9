namespace RalnoVan.View
{
    using Controller;
    using System;
    using System.Drawing;
    using System.Timers;
    using System.Windows.Forms;

    public class PlaybackControl : UserControl
    {
        /// <summary>
        /// These are image indexes for the off and on looks of the transport buttons.
        /// </summary>
        private const int OffIndex = 0;
        private const int OnIndex = 1;
        private System.ComponentModel.IContainer components = null;
        protected Button rewindButton;
        protected Button pauseButton;
        protected Button playButton;
        protected Button fastButton;
        protected Button DecreaseTimeButton;
        protected Button IncreaseTimeButton;
        protected CheckBox autoTimeSpanCheckBox;
        protected Label TimeSpanLabel;
        private System.Timers.Timer _clickTimer;
        private bool _canChangeTime; //have we waited the click timer time?

        /// <summary>
        /// Creates a PlaybackControl.  Since the data player datawindow is a singleton, this object does not need a pointer to it.
        /// </summary>
        public PlaybackControl()
        {
            this.InitializeComponent();
            this._clickTimer = new System.Timers.Timer();
            // The timer runs from construction and keeps firing, since the Timers.Timer default is
            // auto-reset. _canChangeTime starts false, so a click before the first Elapsed is
            // ignored.
            this._clickTimer.Enabled = true;
            // Elapsed is raised on a thread-pool thread, not the UI thread. The handler only sets
            // a bool and touches no controls.
            this._clickTimer.Elapsed += new ElapsedEventHandler(this.ClickTimer_Elapsed);
            //The timer controls how fast the user can click the inc/dec time buttons
            this.ClickTimerInterval = 1000;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // Also reached when the parent form disposes its controls.
            if (disposing)
                ReleaseClickTimer();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.rewindButton = new System.Windows.Forms.Button();
            this.pauseButton = new System.Windows.Forms.Button();
            this.playButton = new System.Windows.Forms.Button();
            this.fastButton = new System.Windows.Forms.Button();
            this.DecreaseTimeButton = new System.Windows.Forms.Button();
            this.IncreaseTimeButton = new System.Windows.Forms.Button();
            this.autoTimeSpanCheckBox = new System.Windows.Forms.CheckBox();
            this.TimeSpanLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rewindButton
            // 
            this.rewindButton.BackColor = System.Drawing.Color.Transparent;
            this.rewindButton.Location = new System.Drawing.Point(167, 3);
            this.rewindButton.Name = "rewindButton";
            this.rewindButton.Size = new System.Drawing.Size(75, 23);
            this.rewindButton.TabIndex = 0;
            this.rewindButton.UseVisualStyleBackColor = false;
            this.rewindButton.Click += new System.EventHandler(this.RewindButton_Click);
            // 
            // pauseButton
            // 
            this.pauseButton.BackColor = System.Drawing.Color.Transparent;
            this.pauseButton.Location = new System.Drawing.Point(167, 33);
            this.pauseButton.Name = "pauseButton";
            this.pauseButton.Size = new System.Drawing.Size(75, 23);
            this.pauseButton.TabIndex = 1;
            this.pauseButton.UseVisualStyleBackColor = false;
            this.pauseButton.Click += new System.EventHandler(this.PauseButton_Click);
            // 
            // playButton
            // 
            this.playButton.BackColor = System.Drawing.Color.Transparent;
            this.playButton.Location = new System.Drawing.Point(167, 63);
            this.playButton.Name = "playButton";
            this.playButton.Size = new System.Drawing.Size(75, 23);
            this.playButton.TabIndex = 2;
            this.playButton.UseVisualStyleBackColor = false;
            this.playButton.Click += new System.EventHandler(this.PlayButton_Click);
            // 
            // fastButton
            // 
            this.fastButton.BackColor = System.Drawing.Color.Transparent;
            this.fastButton.Location = new System.Drawing.Point(167, 93);
            this.fastButton.Name = "fastButton";
            this.fastButton.Size = new System.Drawing.Size(75, 23);
            this.fastButton.TabIndex = 3;
            this.fastButton.UseVisualStyleBackColor = false;
            this.fastButton.Click += new System.EventHandler(this.FastButton_Click);
            // 
            // DecreaseTimeButton
            // 
            this.DecreaseTimeButton.BackColor = System.Drawing.Color.Transparent;
            this.DecreaseTimeButton.Location = new System.Drawing.Point(167, 123);
            this.DecreaseTimeButton.Name = "DecreaseTimeButton";
            this.DecreaseTimeButton.Size = new System.Drawing.Size(75, 23);
            this.DecreaseTimeButton.TabIndex = 4;
            this.DecreaseTimeButton.UseVisualStyleBackColor = false;
            this.DecreaseTimeButton.Click += new System.EventHandler(this.DecreaseTimeButton_Click);
            // 
            // IncreaseTimeButton
            // 
            this.IncreaseTimeButton.BackColor = System.Drawing.Color.Transparent;
            this.IncreaseTimeButton.Location = new System.Drawing.Point(167, 153);
            this.IncreaseTimeButton.Name = "IncreaseTimeButton";
            this.IncreaseTimeButton.Size = new System.Drawing.Size(75, 23);
            this.IncreaseTimeButton.TabIndex = 5;
            this.IncreaseTimeButton.UseVisualStyleBackColor = false;
            this.IncreaseTimeButton.Click += new System.EventHandler(this.IncreaseTimeButton_Click);
            // 
            // autoTimeSpanCheckBox
            // 
            this.autoTimeSpanCheckBox.AutoSize = true;
            this.autoTimeSpanCheckBox.Location = new System.Drawing.Point(4, 4);
            this.autoTimeSpanCheckBox.Name = "autoTimeSpanCheckBox";
            this.autoTimeSpanCheckBox.Size = new System.Drawing.Size(144, 17);
            this.autoTimeSpanCheckBox.TabIndex = 6;
            this.autoTimeSpanCheckBox.Text = "autoTimeSpanCheckBox";
            this.autoTimeSpanCheckBox.UseVisualStyleBackColor = true;
            this.autoTimeSpanCheckBox.CheckedChanged += new System.EventHandler(this.AutoTimeSpanCheckBox_CheckedChanged);
            // 
            // TimeSpanLabel
            // 
            this.TimeSpanLabel.AutoSize = true;
            this.TimeSpanLabel.Location = new System.Drawing.Point(4, 28);
            this.TimeSpanLabel.Name = "TimeSpanLabel";
            this.TimeSpanLabel.Size = new System.Drawing.Size(81, 13);
            this.TimeSpanLabel.TabIndex = 7;
            this.TimeSpanLabel.Text = "TimeSpanLabel";
            // 
            // PlaybackControl
            // 
            this.Controls.Add(this.TimeSpanLabel);
            this.Controls.Add(this.autoTimeSpanCheckBox);
            this.Controls.Add(this.IncreaseTimeButton);
            this.Controls.Add(this.DecreaseTimeButton);
            this.Controls.Add(this.fastButton);
            this.Controls.Add(this.playButton);
            this.Controls.Add(this.pauseButton);
            this.Controls.Add(this.rewindButton);
            this.Name = "PlaybackControl";
            this.Size = new System.Drawing.Size(361, 175);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The amount of time, in milliseconds, that the user must
        /// wait between clicks on inc/dec time buttons.
        /// </summary>
        public int ClickTimerInterval
        {
            // The timer stores the interval as a double in milliseconds. The getter truncates it
            // to int.
            get { return (int)_clickTimer.Interval; }

            set
            {
                // Values must be positive or System.Timers.Timer throws. The same interval
                // throttles both the increase and decrease buttons.
                _clickTimer.Interval = value;
            }
        }

        /// <summary>
        /// Every time the State of the DataPlayer changes it will fire this event.   When this is fired we will set
        /// the buttons to indicate which state we are in, and un-highlight any other states that used to be highlighted.
        /// </summary>
        /// <param name="sender">The DataPlayer</param>
        /// <param name="e">The pointer to the new state of the player.</param>
        public void DataPlayer_CommandChangedEvent(object sender, CommandChangedEventArgs e)
        {
            PlayerState state = e.MyPlayerState;
            // States not listed here leave all button images unchanged.
            switch (state)
            {
                case PlayerState.FastForward:
                    this.SetButtonState_FastForward();
                    break;
                case PlayerState.Paused:
                    this.SetButtonState_Pause();
                    break;
                case PlayerState.Playing:
                    this.SetButtonState_Play();
                    break;
                case PlayerState.Rewinding:
                    this.SetButtonState_Rewind();
                    break;
            }
        }
        /// <summary>
        /// Sets the ImageIndexes on the buttons to the appopriate settings, according to the new state.
        /// </summary>
        protected virtual void SetButtonState_Pause()
        {
            // Exactly one button shows OnIndex and the other three show OffIndex.
            this.playButton.ImageIndex = OffIndex;
            this.pauseButton.ImageIndex = OnIndex;
            this.rewindButton.ImageIndex = OffIndex;
            this.fastButton.ImageIndex = OffIndex;
        }
        /// <summary>
        /// Sets the ImageIndexes on the buttons to the appopriate settings, according to the new state.
        /// </summary>
        protected virtual void SetButtonState_Play()
        {
            // Only the play button shows OnIndex.
            this.playButton.ImageIndex = OnIndex;
            this.pauseButton.ImageIndex = OffIndex;
            this.rewindButton.ImageIndex = OffIndex;
            this.fastButton.ImageIndex = OffIndex;
        }
        /// <summary>
        /// Sets the ImageIndexes on the buttons to the appopriate settings, according to the new state.
        /// </summary>
        protected virtual void SetButtonState_Rewind()
        {
            // Only the rewind button shows OnIndex.
            this.playButton.ImageIndex = OffIndex;
            this.pauseButton.ImageIndex = OffIndex;
            this.rewindButton.ImageIndex = OnIndex;
            this.fastButton.ImageIndex = OffIndex;
        }
        /// <summary>
        /// Sets the ImageIndexes on the buttons to the appopriate settings, according to the new state.
        /// </summary>
        protected virtual void SetButtonState_FastForward()
        {
            // Only the fast-forward button shows OnIndex.
            this.playButton.ImageIndex = OffIndex;
            this.pauseButton.ImageIndex = OffIndex;
            this.rewindButton.ImageIndex = OffIndex;
            this.fastButton.ImageIndex = OnIndex;
        }



        /// <summary>
        /// Hit the play icon.
        /// </summary>
        /// <param name="sender">the button that was clicked</param>
        /// <param name="e">Arguments</param>
        private void PlayButton_Click(object sender, EventArgs e)
        {
            this.OnPlayButtonClick(sender, e);
        }
        /// <summary>
        /// Hit the pause icon
        /// </summary>
        /// <param name="sender">the button that was clicked</param>
        /// <param name="e">Arguments</param>
        private void PauseButton_Click(object sender, EventArgs e)
        {
            this.OnPauseButtonLabelClick(sender, e);
        }
        /// <summary>
        /// Hit the rewind icon
        /// </summary>
        /// <param name="sender">the button that was clicked</param>
        /// <param name="e">Arguments</param>
        private void RewindButton_Click(object sender, EventArgs e)
        {
            this.OnRewindButtonClick(sender, e);
        }

        /// <summary>
        /// Hit the fastforward icon
        /// </summary>
        /// <param name="sender">the button that was clicked</param>
        /// <param name="e">Arguments</param>
        private void FastButton_Click(object sender, EventArgs e)
        {        
            this.OnFastButtonClick(sender, e);
        }

        /// <summary>
        /// Hit the decrease time icon
        /// </summary>
        /// <param name="sender">the button that was clicked</param>
        /// <param name="e">Arguments</param>
        private void DecreaseTimeButton_Click(object sender, EventArgs e)
        {
            this.OnDecreaseTimeButtonClick(sender, e);
        }

        /// <summary>
        /// Hit the increase time icon
        /// </summary>
        /// <param name="sender">the button that was clicked</param>
        /// <param name="e">Arguments</param>
        private void IncreaseTimeButton_Click(object sender, EventArgs e)
        {
            this.OnIncreaseTimeButtonClick(sender, e);
        }

        /// <summary>
        /// Clicked auto time span checkbox.
        /// </summary>
        /// <param name="sender">the button that was clicked</param>
        /// <param name="e">Arguments</param>
        private void AutoTimeSpanCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.OnAutoTimeSpanCheckBoxCheckedChanged(sender, e);
        }

        /// <summary>
        /// Pushes the play button on the data player.  Normally this is what is called from the play button, but
        /// it is virtual, and could be overridden to do anything.
        /// </summary>
        /// <param name="sender">The button pushed</param>
        /// <param name="e">Click event</param>
        protected virtual void OnPlayButtonClick(object sender, EventArgs e)
        {
            // This sends the command to the shared DataPlayer. The button images change only when
            // its CommandChanged event comes back.
            DataPlayer.Instance.Play();
        }

        /// <summary>
        /// Pushes the pause button on the data player.  Normally what is called from the pause button, but this is
        /// virtual, and could be overridden to do anything.
        /// </summary>
        /// <param name="sender">The button pushed</param>
        /// <param name="e">Click event</param>
        protected virtual void OnPauseButtonLabelClick(object sender, EventArgs e)
        {
            // As with play, the images are updated later by DataPlayer_CommandChangedEvent, not
            // here.
            DataPlayer.Instance.Pause();
        }

        /// <summary>
        /// Pushes the rewind button on the data player.  Normally whats called when someone pushes the rewind button, only virtual
        /// so that it can be overridden.
        /// </summary>
        /// <param name="sender">The button pushed</param>
        /// <param name="e">Click event</param>
        protected virtual void OnRewindButtonClick(object sender, EventArgs e)
        {
            DataPlayer.Instance.Rewind();
        }

        /// <summary>
        /// This fast forwards the data player.  Normally whats called when someone pushes the fast forward button, only virtual
        /// so that it can be overridden.
        /// </summary>
        /// <param name="sender">The button pushed</param>
        /// <param name="e">Click event</param>
        protected virtual void OnFastButtonClick(object sender, EventArgs e)
        {
            DataPlayer.Instance.FastForward();
        }

        /// <summary>
        /// This decreases the time span, if the click timer allows it.
        /// </summary>
        /// <param name="sender">The button pushed</param>
        /// <param name="e">Click event</param>
        protected virtual void OnDecreaseTimeButtonClick(object sender, EventArgs e)
        {
            // The flag is cleared before the span changes and the timer restarts, so the next
            // change waits a whole timer period however fast the user clicks. It is set again
            // only by ClickTimer_Elapsed.
            if (_canChangeTime)
            {
                _clickTimer.Stop();
                _clickTimer.Start();
                _canChangeTime = false;
                this.DecreaseTimeSpan();
            }
        }
        /// <summary>
        /// This increases the time span, if the click timer allows it.
        /// </summary>
        /// <param name="sender">The button pushed</param>
        /// <param name="e">Click event</param>
        protected virtual void OnIncreaseTimeButtonClick(object sender, EventArgs e)
        {
            // This follows the same throttle as the decrease handler. Both buttons share one flag,
            // so an increase also blocks a decrease until the timer elapses.
            if (_canChangeTime)
            {
                _clickTimer.Stop();
                _clickTimer.Start();
                _canChangeTime = false;
                this.IncreaseTimeSpan();
            }
        }
        /// <summary>
        /// This puts us into auto time in the datawindow and enables or disables the inc/dec time buttons.
        /// </summary>
        /// <param name="sender">The button pushed</param>
        /// <param name="e">Click event</param>
        protected virtual void OnAutoTimeSpanCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // The setting is written first, so the data window and the button states all read the
            // same stored value.
            Properties.Settings.Default.AutoMode = this.autoTimeSpanCheckBox.Checked;
            DataPlayer.Instance.MyDataWindow.AutoMode = Properties.Settings.Default.AutoMode;   
            // In auto mode the manual inc/dec buttons are disabled. Unchecking re-enables them.
            this.IncreaseTimeButton.Enabled = !Properties.Settings.Default.AutoMode;
            this.DecreaseTimeButton.Enabled = !Properties.Settings.Default.AutoMode;
        }

        /// <summary>
        /// Right now this is used to throttle how fast the user can change the time span.
        /// IF the user just clicks and clicks and clicks, there are no delays added by this object, so it will just spin
        /// its wheels.  So, we throttle the time to once a second.  This is called when the timer elapses.
        /// </summary>
        /// <param name="sender">The click timer</param>
        /// <param name="e">Elapsed event arguments</param>
        private void ClickTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // This re-enables the inc/dec time buttons' effect. Nothing else resets the flag, so
            // clicks between elapses are dropped, not queued.
            _canChangeTime = true;
        }

        /// <summary>
        /// Releases the click timer.
        /// </summary>
        private void ReleaseClickTimer()
        {
            if (this._clickTimer != null)
            {
                // The handler is detached before disposal, so a pending Elapsed no longer reaches
                // this control.
                this._clickTimer.Elapsed -= new ElapsedEventHandler(this.ClickTimer_Elapsed);
                this._clickTimer.Dispose();
            }
        }

        /// <summary>
        /// Decreases timespan, based on a fixed table.
        /// </summary>
        protected void DecreaseTimeSpan()
        {
            TimeSpan span;
            // Each branch goes to the next smaller table step below the current span. For example,
            // 90 min gives 60, exactly 60 gives 45, and 7 min gives 5. Anything at or under 1 min
            // gives 30 s, so 30 s is the floor.
            double totalMinutes = DataPlayer.Instance.MyDataWindow.MyTimeSpan.TotalMinutes;
            if (totalMinutes > 60.0)
            {
                span = TimeSpan.FromMinutes(60.0);
            }
            else if (totalMinutes > 45.0)
            {
                span = TimeSpan.FromMinutes(45.0);
            }
            else if (totalMinutes > 30.0)
            {
                span = TimeSpan.FromMinutes(30.0);
            }
            else if (totalMinutes > 20.0)
            {
                span = TimeSpan.FromMinutes(20.0);
            }
            else if (totalMinutes > 10.0)
            {
                span = TimeSpan.FromMinutes(10.0);
            }
            else if (totalMinutes > 5.0)
            {
                span = TimeSpan.FromMinutes(5.0);
            }
            else if (totalMinutes > 2.0)
            {
                span = TimeSpan.FromMinutes(2.0);
            }
            else if (totalMinutes > 1.0)
            {
                span = TimeSpan.FromMinutes(1.0);
            }
            else
            {
                span = TimeSpan.FromSeconds(30.0);
            }
            // The new span goes through the player rather than straight to the data window.
            DataPlayer.Instance.SetTimeSpan(span);
            this.TimeSpanLabel.Text = this.FormattedTimeSpanString(span);
        }

        /// <summary>
        /// Increases timespan, based on a fixed table.
        /// </summary>
        public void IncreaseTimeSpan()
        {
            TimeSpan span = TimeSpan.MinValue;
            double totalMinutes = DataPlayer.Instance.MyDataWindow.MyTimeSpan.TotalMinutes;
            // Each branch goes to the next larger table step above the current span. For example,
            // 0.5 min gives 1 min and exactly 5 min gives 10. Spans of 60 min or more are not
            // enlarged.
            if (totalMinutes < 0.5)
            {
                span = TimeSpan.FromSeconds(30.0);
            }
            else if (totalMinutes < 1.0)
            {
                span = TimeSpan.FromMinutes(1.0);
            }
            else if (totalMinutes < 2.0)
            {
                span = TimeSpan.FromMinutes(2.0);
            }
            else if (totalMinutes < 5.0)
            {
                span = TimeSpan.FromMinutes(5.0);
            }
            else if (totalMinutes < 10.0)
            {
                span = TimeSpan.FromMinutes(10.0);
            }
            else if (totalMinutes < 20.0)
            {
                span = TimeSpan.FromMinutes(20.0);
            }
            else if (totalMinutes < 30.0)
            {
                span = TimeSpan.FromMinutes(30.0);
            }
            else if (totalMinutes < 45.0)
            {
                span = TimeSpan.FromMinutes(45.0);
            }
            else if (totalMinutes < 60.0)
            {
                span = TimeSpan.FromMinutes(60.0);
            }
            else if (totalMinutes >= 60.0)
            {
                // This keeps only whole minutes. For example, 75.5 min becomes 75 min, and 60
                // stays 60.
                span = new TimeSpan(0, (int)totalMinutes, 0);
            }
            // The label is set from the span just requested, not read back from the data window.
            DataPlayer.Instance.SetTimeSpan(span);
            this.TimeSpanLabel.Text = this.FormattedTimeSpanString(span);
        }

        /// <summary>
        /// Formats the time span, rounded down to whole seconds, for the time span label.
        /// </summary>
        protected string FormattedTimeSpanString(TimeSpan span)
        {
            char[] delimiter = new char[] { '0', ':' };
            // Fractions of a second are dropped, so 59.9 s is shown as 59 s.
            TimeSpan displayForUser = TimeSpan.FromSeconds((int)span.TotalSeconds);
            string label = displayForUser.ToString();
            if (span.TotalMinutes >= 1.0)
            {
                // Leading zeros and colons are stripped from "hh:mm:ss". For example, 00:05:00
                // gives "5:00", 00:10:00 gives "10:00" and 01:30:00 gives "1:30:00".
                label = label.TrimStart(delimiter);
            }
            else
            {
                // Under a minute the text keeps one digit before the last colon. For example,
                // 00:00:30 has its last colon at index 5, and the substring from 4 gives "0:30".
                int iZeroIndex = label.LastIndexOf(':');
                if (iZeroIndex > 0)
                {
                    label = label.Substring(iZeroIndex - 1);
                }
            }
            // The label text starts with the localized "TimeSpanLabel" resource string.
            return ResourceService.GetString("TimeSpanLabel") + ": " + label;
        }

        public delegate void PlayStateChangedHandler(object sender, PlayerState e);
    }
}
