/*
 * Playback strip that shows the data window's time span, the time range of incoming data and a
 * track bar, and keeps them current from events raised by the data player and the incoming
 * collections. ConnectEvents subscribes the handlers and DisconnectEvents removes the same ones,
 * so each ConnectEvents call needs exactly one matching DisconnectEvents call. Any handler may be
 * raised off the UI thread, so each one re-invokes itself through Invoke before touching controls.
 * The constructor sets the starting state from saved settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalnoVan.Properties;

namespace RalnoVan.View
{
	public sealed partial class PlaybackUnit : PlaybackControl
	{
		public PlaybackUnit()
		{
			// This must run first, because the lines below use the controls it configures.
			InitializeComponent();
			this.autoTimeSpanCheckBox.Checked = Settings.Default.AutoMode;
			// In auto mode the label always shows a fixed 10 seconds whatever span is saved;
			// otherwise it shows the saved Settings TimeSpan.
			TimeSpanLabel.Text = FormattedTimeSpanString(Settings.Default.AutoMode ? TimeSpan.FromSeconds(10) : Settings.Default.TimeSpan);
			// The manual plus and minus buttons work only when auto mode is off.
			IncreaseTimeButton.Enabled = DecreaseTimeButton.Enabled = !Settings.Default.AutoMode;
		}

		#region event handlers

		public delegate void TimeSpanAlteredHandler(object sender, System.EventArgs e);
		
		public void DataWindow_TimeSpanAlteredEvent(object sender, System.EventArgs e)
		{
			// Called from a worker thread, the handler queues itself onto the UI thread with the
			// same arguments. If the control is disposed before that queued call runs, the
			// ObjectDisposedException is caught and the update is dropped.
			if (InvokeRequired)
			{
				try
				{
					Invoke(new TimeSpanAlteredHandler(DataWindow_TimeSpanAlteredEvent), new Object[] { sender, e });
				}
				catch (ObjectDisposedException) { }
			}
			else
			{
				// The span is read from the player's data window rather than from the event
				// arguments.
				TimeSpanLabel.Text   = FormattedTimeSpanString(Controller.DataPlayer.Instance.MyDataWindow.MyTimeSpan);
					myPlayTrackBar.Invalidate();
			}
		}
		
		public delegate void DataAlteredHandler(object sender, System.EventArgs e);

		/// <summary>
		/// Both the sweep and network data-altered events arrive here; any change only forces a
		/// track bar repaint.
		/// </summary>
		public void DataWindow_DataAlteredEvent(object sender, System.EventArgs e)
		{
			if (InvokeRequired)
			{
				try
				{
					Invoke(new DataAlteredHandler(DataWindow_DataAlteredEvent), new Object[] { sender, e });
				}
				catch (ObjectDisposedException) { }
			}
			else
			{
				myPlayTrackBar.Invalidate();
			}
		}
		
		
		public delegate void IncomingDataHandler(object sender, System.EventArgs e);

		public void IncomingCollection_IncomingDataEvent(object sender, System.EventArgs e)
		{
			if (InvokeRequired)
			{
				try
				{
					Invoke(new IncomingDataHandler(IncomingCollection_IncomingDataEvent), new Object[] { sender, e });
				}
				catch { }
			}
			else
			{
				// Tail time goes to the left-docked start label and head time to the right-docked
				// end label.
				footerStartTimeLabel.Text = Model.IncomingSweepCollection.Instance.MyTailTime.ToLongTimeString();
				footerEndTimeLabel.Text = Model.IncomingSweepCollection.Instance.MyHeadTime.ToLongTimeString();

				// The labels update on every batch, but the track bar repaints only while the
				// player is neither paused nor stopped.
				if (Controller.DataPlayer.Instance.MyCurrentCommand.MyState != Controller.PlayerState.Paused &&
					Controller.DataPlayer.Instance.MyCurrentCommand.MyState != Controller.PlayerState.Stopped)
					myPlayTrackBar.Invalidate();
			}
		}
		#endregion

		#region public methods
		
		/// <summary>
		/// Calling this twice subscribes every handler twice, so each event would then fire its
		/// handler twice.
		/// </summary>
		public void ConnectEvents()
		{
			Controller.DataPlayer.Instance.MyDataWindow.WispyDataAlteredEvent += new EventHandler<Controller.DataWindowDataEventArgs<Model.SweepData>>(DataWindow_DataAlteredEvent);
			Controller.DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent += new EventHandler<Controller.DataWindowDataEventArgs<Model.WiFi.NetworkData>>(DataWindow_DataAlteredEvent);
			Controller.DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent += new EventHandler<Controller.TimeSpanAlteredEventArgs>(DataWindow_TimeSpanAlteredEvent);
			Controller.DataPlayer.Instance.CommandChangedEvent += new EventHandler<Controller.CommandChangedEventArgs>(DataPlayer_CommandChangedEvent);
			Model.IncomingSweepCollection.Instance.IncomingDataEvent += new EventHandler<Model.IncomingDataEventArgs<Model.SweepData>>(IncomingCollection_IncomingDataEvent);
			Model.IncomingNetworkDataCollection.Instance.IncomingDataEvent += new EventHandler<System.EventArgs>(IncomingCollection_IncomingDataEvent);
		}
		
		/// <summary>
		/// Removing with new delegate instances still works, because delegates compare equal by
		/// target and method.
		/// </summary>
		public void DisconnectEvents()
		{
			Controller.DataPlayer.Instance.MyDataWindow.WispyDataAlteredEvent -= new EventHandler<Controller.DataWindowDataEventArgs<Model.SweepData>>(DataWindow_DataAlteredEvent);
			Controller.DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent -= new EventHandler<Controller.DataWindowDataEventArgs<Model.WiFi.NetworkData>>(DataWindow_DataAlteredEvent);
			Controller.DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent -= new EventHandler<Controller.TimeSpanAlteredEventArgs>(DataWindow_TimeSpanAlteredEvent);
			Controller.DataPlayer.Instance.CommandChangedEvent -= new EventHandler<Controller.CommandChangedEventArgs>(DataPlayer_CommandChangedEvent);
			Model.IncomingSweepCollection.Instance.IncomingDataEvent -= new EventHandler<Model.IncomingDataEventArgs<Model.SweepData>>(IncomingCollection_IncomingDataEvent);
			Model.IncomingNetworkDataCollection.Instance.IncomingDataEvent -= new EventHandler<System.EventArgs>(IncomingCollection_IncomingDataEvent);
		}
		#endregion

		#region private methods

		protected override void OnPaint(PaintEventArgs e)
		{
			//paint background
			try
			{
				// A vertical gradient (angle 90) runs from grey 204 to grey 154. It is drawn
				// before base.OnPaint so the base painting lands on top of it.
				using (System.Drawing.Drawing2D.LinearGradientBrush gradBrush = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, Color.FromArgb(204, 204, 204), Color.FromArgb(154, 154, 154), 90f, true))
					e.Graphics.FillRectangle(gradBrush, this.ClientRectangle);
				base.OnPaint(e);
			}
			catch { }
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the image lists created in InitializeComponent, so disposing it
			// releases them too.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
