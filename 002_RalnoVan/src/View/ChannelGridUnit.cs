/*
 * Fills a channel table with power, noise-floor, duty-cycle, grade and access-point figures for
 * each channel, and exports the table for reports. Spectrum figures come from the
 * WiSpyController's per-point RSSI statistics. Access-point counts come from network data raised
 * by the DataPlayer's DataWindow event. UpdateChannelData and UpdateChannelSparklines re-post
 * themselves to the UI thread with BeginInvoke before they read lookup tables and invalidate the
 * grid. UpdateChannelData and UpdateChannelNetworkData lock the grid's Channels collection while
 * they write channel fields. The channel type is read from user settings on construction and saved
 * again in Close, which also removes the event handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RalnoVan.Model;
using RalnoVan.Model.WiFi;

namespace RalnoVan.View
{
	public sealed class ChannelGridUnit : ChanalyzerBaseView
	{
		/// <summary>
		/// An RSSI index j counts as an occupied sample when amplitude[j] is above this value.
		/// </summary>
		private const int AmplitudeThreshold = -80;
		/// <summary>
		/// Used with BeginInvoke so UpdateChannelData can call itself again on the UI thread.
		/// </summary>
		private delegate void UpdateChannelDataDelegate();
		private delegate void UpdateChannelSparklinesDelegate(List<SweepData> sweepData);
		private System.ComponentModel.IContainer components;
		private ChannelGridView MyChannelGridView;

		public ChannelGridUnit()
		{
			this.InitializeComponent();
			// The DataPlayer singleton keeps this handler, and so this unit, until Close removes
			// it.
			RalnoVan.Controller.DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent += new EventHandler<RalnoVan.Controller.DataWindowDataEventArgs<NetworkData>>(this.DataWindow_NetworkDataAlteredEvent);
			this.MyChannelGridView.ForeColor = ColorSchemes.Instance.MyDisplayScheme.TableForeColor;
			// Runs after InitializeComponent, so a saved setting overrides the designer's Network
			// default.
			this.LoadChannelSetting();
		}

		public ChannelGridUnit(RalnoVan.Controller.WiSpyController wiSpyController) : this()
		{
			this.MyWiSpyController = wiSpyController;
			this.MyChannelGridView.SetFrequencies(this.MyWiSpyController.MinFrequencyMhz, this.MyWiSpyController.MaxFrequencyMhz);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.MyChannelGridView = new RalnoVan.View.ChannelGridView();
			this.SuspendLayout();
			// 
			// MyChannelGridView
			// 
			this.MyChannelGridView.BackColor = System.Drawing.Color.Black;
			this.MyChannelGridView.ChannelType = ChannelTypes.Network;
			this.MyChannelGridView.DarkHeaderColor = System.Drawing.Color.FromArgb(((int)(((byte)(154)))), ((int)(((byte)(154)))), ((int)(((byte)(154)))));
			this.MyChannelGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MyChannelGridView.ForeColor = System.Drawing.Color.LimeGreen;
			this.MyChannelGridView.LightHeaderColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
			this.MyChannelGridView.Location = new System.Drawing.Point(0, 0);
			this.MyChannelGridView.Name = "MyChannelGridView";
			this.MyChannelGridView.Size = new System.Drawing.Size(797, 370);
			this.MyChannelGridView.TabIndex = 0;
			// 
			// ChannelGridUnit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.MyChannelGridView);
			this.Name = "ChannelGridUnit";
			this.Size = new System.Drawing.Size(797, 370);
			this.ResumeLayout(false);

		}

		private RalnoVan.Controller.WiSpyController _myWiSpyController;
		public RalnoVan.Controller.WiSpyController MyWiSpyController
		{
			get { return this._myWiSpyController; }
			// A non-null controller pushes its frequency range into the grid. Null is stored and
			// nothing else happens.
			set {
				this._myWiSpyController = value;
				if (this._myWiSpyController != null)
					this.InitControllerConnection();
			}
		}

		private void DataWindow_NetworkDataAlteredEvent(object sender, RalnoVan.Controller.DataWindowDataEventArgs<NetworkData> e)
		{
			// Each event starts its own thread with the added list. The object overload casts it
			// back.
			new Thread(new ParameterizedThreadStart(this.UpdateChannelNetworkData)).Start(e.AddedData);
		}

		public void UpdateChannelData()
		{
			// Updates the channel grid data all at once.
			if (this.MyChannelGridView.InvokeRequired)
			{
				// Re-enters on the UI thread because the lookups and grid invalidation must run
				// there. RebuildModel calls this from a new thread. A grid closed meanwhile has no
				// window handle left, and the update is dropped.
				try
				{
					this.MyChannelGridView.BeginInvoke(new UpdateChannelDataDelegate(this.UpdateChannelData));
				}
				catch (InvalidOperationException) { }
				return;
			}
			// The same lock as UpdateChannelNetworkData, so access-point counts and spectrum
			// figures are not written to one channel at the same time.
			lock (this.MyChannelGridView.Channels)
			{
				// Get Amplitude to power look up table
				double[] mW = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToPowerLookupTable;
				// Get RSSI to amplitude look up table
				float[] amplitude = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToAmpLookupTable;
				// Get static reference to the wiSpyController
				RalnoVan.Controller.WiSpyController controller = this.MyWiSpyController;
				foreach (Channel channel in this.MyChannelGridView.Channels)
				{
					// Convert the frequencies to points
					int lPoint = IncomingSweepCollection.Instance.MhzToFreqPt(channel.MinFreqMhz);
					int hPoint = IncomingSweepCollection.Instance.MhzToFreqPt(channel.MaxFreqMhz);

					// A channel whose points fall outside the sweep gets a grade of 0 and keeps
					// its other values.
					if (lPoint >= 0 && hPoint <= IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep)
					{
						double averagemW = 0;
						float averageDbm = 0;
						double maxmW = 0.0;
						double currentmW = 0;
						float weightedOccupancy = 0;
						int occupiedSweeps = 0;
						int totalSweeps = 0;
						int zeroAmpPoint;
						// Density-map rows at or below this RSSI index add nothing to the weighted
						// occupancy. The index is chosen by hardware version.
						if (IncomingSweepCollection.Instance.MyDeviceModel.MyHardwareVersion == HardwareVersion.WiSpy24X)
							zeroAmpPoint = 8;	// 2.4 GHz
						else
							zeroAmpPoint = 98;	// 900 MHz
						try
						{
							for (uint i = (uint)lPoint; i < hPoint; ++i)
							{
								// Powers are summed in linear mW through the lookup table and
								// averaged later, so the average is taken in power, not in dB.
								averagemW += mW[(int)Math.Round(controller.AveragePowerInRssi[i])];
								currentmW += mW[controller.CurrentRssi[i]];
								maxmW += mW[controller.MaxRssi[i]];
								averageDbm += controller.AverageRssi[i];

								// Favours points near the channel centre. With lPoint 10 and
								// hPoint 20 the weight is 1/11 and the centre is 15. At i=10 the
								// factor is 1.5 - 5/11, about 1.05. At i=15 it is 1.5.
								float distanceWeight = 1.0f / (hPoint - lPoint + 1);
								float channelCenterFreqPoint = lPoint + (hPoint - lPoint) / 2.0f;
								float peakFreqLessened = 1.5f - (distanceWeight * Math.Abs(channelCenterFreqPoint - i));
								// Walks this point's density-map row from index 0 up to and
								// including its max RSSI, adding the sweep count at each level.
								for (int j = 0; j <= controller.MaxRssi[i]; ++j)
								{
									int occupancyTimes = controller.RawDensityMap[i, j];
									totalSweeps += occupancyTimes;
									if (amplitude[j] > AmplitudeThreshold)
										occupiedSweeps += occupancyTimes;
									if (j > zeroAmpPoint)
									{
										// Higher levels weigh more. With a resolution of 0.5 and j
										// ten above zeroAmpPoint, the part is 10 * 0.5 * 0.03 + 1
										// = 1.15.
										float weightedDecibelsPart = (j - zeroAmpPoint) * IncomingSweepCollection.Instance.MyDeviceModel.MyAmplitudeResolutionDbm * (0.03f) + 1; ;
										weightedOccupancy += (occupancyTimes * weightedDecibelsPart * peakFreqLessened);
									}
								}
							}
						}
						catch (IndexOutOfRangeException)
						{
							// Leaves the whole update. Later channels keep their old values and
							// the grid is not invalidated.
							return;
						}

						// The loop above reads the points from lPoint up to but excluding hPoint.
						int numPoints = hPoint - lPoint;
						// Maps the mean power back to an amplitude through the ascending mW table.
						// On a miss, ~index is the insertion point. Searching 3.5 in {1,2,4,8}
						// gives ~2, so amplitude[2] is used.
						int index = Array.BinarySearch(mW, averagemW / numPoints);
						channel.Average = amplitude[index >= 0 ? index : ~index];
						index = Array.BinarySearch(mW, currentmW / numPoints);
						channel.Current = amplitude[index >= 0 ? index : ~index];
						index = Array.BinarySearch(mW, maxmW / numPoints);
						channel.Max = amplitude[index >= 0 ? index : ~index];
						// The noise floor uses the mean average RSSI, truncated to an index and
						// clamped to the table's last entry.
						int convertedToDecimal = (int)(averageDbm / numPoints);
						if (convertedToDecimal >= amplitude.Length)
							convertedToDecimal = amplitude.Length - 1;
						channel.NoiseFloor = amplitude[convertedToDecimal];

						// Percentage of density samples above the threshold: 30 of 120 gives 25.
						// With no samples, 0f/0 gives NaN.
						channel.DutyCycle = (float)occupiedSweeps / totalSweeps * 100;
						// With weighted occupancy 500, 10 points and 100 sweeps this is (1 - 0.5)
						// * 100 = 50. Heavier occupancy is floored at 0.
						channel.Grade = Math.Max((1.0f - ((weightedOccupancy / numPoints) / RalnoVan.Controller.DataPlayer.Instance.MyDataWindow.MySweepCount)) * 100, 0.0f);
					}
					else
						channel.Grade = 0.0f;
				}
				// Invalidated once, after every in-range channel has been computed.
				this.MyChannelGridView.InvalidateChannelGrid();
			}
		}

		/// <summary>
		/// Each sweep in order overwrites channel.Current, so the value left is the one from the
		/// last sweep in the list.
		/// </summary>
		public void UpdateChannelSparklines(List<SweepData> sweepData)
		{
			// if called from a background thread, call update again on UI thread
			if (this.MyChannelGridView.InvokeRequired)
			{
				try
				{
					this.MyChannelGridView.BeginInvoke(new UpdateChannelSparklinesDelegate(this.UpdateChannelSparklines), new object[] { sweepData });
				}
				catch (InvalidOperationException) { }
				return;
			}

			// The bare catch below drops any other exception, so a failed update leaves the grid
			// as it was.
			try
			{
				IncomingSweepCollection sweepCollection = IncomingSweepCollection.Instance;
				// Get Amplitude to power look up table
				double[] mW = sweepCollection.MyDeviceModel.MyRssiToPowerLookupTable;
				// Get RSSI to amplitude look up table
				float[] amplitude = sweepCollection.MyDeviceModel.MyRssiToAmpLookupTable;
				foreach (Channel channel in this.MyChannelGridView.Channels)
				{
					// Convert the frequencies to points
					int lPoint = sweepCollection.MhzToFreqPt(channel.MinFreqMhz);
					int hPoint = sweepCollection.MhzToFreqPt(channel.MaxFreqMhz);

					if (lPoint >= 0 && hPoint <= sweepCollection.MyDeviceModel.MyReadingsPerSweep)
					{
						try
						{
							foreach (SweepData sweep in sweepData)
							{
								double averagemW = 0;
								// Add up the current mWs in this channel's range
								for (int j = lPoint; j < hPoint; ++j)
								{
									try
									{
										// The sweep reading is truncated to an RSSI index into the
										// power table.
										averagemW += mW[(int)sweep[j]];
									}
									catch (IndexOutOfRangeException)
									{
										// Returns from the whole method, so the remaining channels
										// are skipped.
										return;
									}
								}
								int numPoints = hPoint - lPoint;
								int index = Array.BinarySearch(mW, averagemW / numPoints);
								channel.Current = amplitude[index >= 0 ? index : ~index];
							}
						}
						catch (InvalidOperationException)
						{
							return;
						}
					}

					// Runs once for each channel, out-of-range channels included.
					this.MyChannelGridView.InvalidateChannelGrid();
				}
			}
			catch
			{
			}
		}

		private void InitControllerConnection()
		{
			this.MyChannelGridView.SetFrequencies(this.MyWiSpyController.MinFrequencyMhz, this.MyWiSpyController.MaxFrequencyMhz);
		}

		public void Close()
		{
			// A new delegate with the same target and method compares equal, so this removes the
			// handler added in the constructor.
			RalnoVan.Controller.DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent -= new EventHandler<RalnoVan.Controller.DataWindowDataEventArgs<NetworkData>>(this.DataWindow_NetworkDataAlteredEvent);

			// Persists the channel type as its enum name. LoadChannelSetting matches only "Zigbee"
			// and "Network" and leaves the designer default otherwise.
			Properties.Settings.Default.ChannelGridContext = this.MyChannelGridView.ChannelType.ToString();
			Properties.Settings.Default.Save();
			if (this.MyChannelGridView != null)
				this.MyChannelGridView.Dispose();
		}

		public override string[][] GetReportHtmlTable()
		{
			return this.GetHtmlTable();
		}

		/// <summary>
		/// The channel table has no x axis, so a style change does nothing.
		/// </summary>
		public override void SwitchXAxisStyle(XAxisStylesEnum style) { }

		private void LoadChannelSetting()
		{
			string channelGridContext = Properties.Settings.Default.ChannelGridContext;
			// Any other stored value leaves the designer's Network type in place.
			if (channelGridContext.Equals("Zigbee"))
				this.MyChannelGridView.ChannelType = ChannelTypes.Zigbee;
			if (channelGridContext.Equals("Network"))
				this.MyChannelGridView.ChannelType = ChannelTypes.Network;
		}

		public void RebuildModel(Controller.TimeSpanAlteredEventArgs timeSpanAlteredEventArgs)
		{
			// Rebuild runs on the calling thread. The figures are then computed on a new thread,
			// which hands them straight back to the UI thread.
			this.MyChannelGridView.Rebuild();
			new Thread(new ThreadStart(this.UpdateChannelData)).Start();
		}

		private void UpdateChannelNetworkData(object obj)
		{
			// A non-list argument becomes null and is ignored.
			this.UpdateChannelNetworkData(obj as List<NetworkData>);
		}

		public void UpdateChannelNetworkData(List<NetworkData> added)
		{
			if (added != null && added.Count > 0)
			{
				// Counts distinct MAC addresses per channel number, and the first record for a MAC
				// decides its channel. A on 6, B on 6, then A on 11 gives {6: 2}.
				Dictionary<int, int> channelNetworkCount = new Dictionary<int,int>();
				List<long> alreadySeen = new List<long>();

				foreach (NetworkData data in added)
				{
					if (alreadySeen.Contains(data.MyMacAddress.MyValue))
						continue;

					if (channelNetworkCount.ContainsKey((int)data.Channel))
						channelNetworkCount[(int)data.Channel]++;
					else
						channelNetworkCount.Add((int)data.Channel, 1);

					alreadySeen.Add(data.MyMacAddress.MyValue);
				}
				lock (this.MyChannelGridView.Channels)
				{
					foreach (Channel channel in this.MyChannelGridView.Channels)
					{
						// Only Network grids take counts. The channel's Name is used as the
						// channel-number key, and a channel with no entry is reset to 0.
						if (this.MyChannelGridView.ChannelType == ChannelTypes.Network)
						{
							if (channelNetworkCount.ContainsKey(channel.Name))
							{
								try
								{
									channel.NumAPs = channelNetworkCount[channel.Name];
								}
								catch (KeyNotFoundException)
								{
									channel.NumAPs = 0;
								}
							}
							else
								channel.NumAPs = 0;
						}
					}
				}
			}
		}

		public string[][] GetHtmlTable()
		{
			// Row 0 holds the headers, and each grid row follows at its index plus one.
			DataGridView dataGridView = this.MyChannelGridView.MyDataGridView;
			// Convert report to HTML
			string[][] tableArray = new string[dataGridView.Rows.Count + 1][];

			// Maps display position to column index so exported columns follow the on-screen
			// order. Every column is mapped; hidden or unlabelled ones are filtered by the same
			// test below.
			int[] indexMapping = new int[dataGridView.Columns.Count];
			int visibleColumnCount = 0;
			for (int i = 0; i < indexMapping.Length; ++i)
			{
				// Each column's index is stored at its display position, so the loops below run in
				// on-screen order.
				indexMapping[dataGridView.Columns[i].DisplayIndex] = dataGridView.Columns[i].Index;
				if (dataGridView.Columns[i].Visible && !dataGridView.Columns[i].HeaderText.Equals(string.Empty))
				{
					++visibleColumnCount;
				}
			}
			int padding = 0;
			// Set up header text
			tableArray[0] = new string[visibleColumnCount];
			foreach (int index in indexMapping)
			{
				if (dataGridView.Columns[index].Visible && !dataGridView.Columns[index].HeaderText.Equals(string.Empty))
				{
					tableArray[0][padding++] = dataGridView.Columns[index].HeaderText;
				}
			}
			foreach (DataGridViewRow row in dataGridView.Rows)
			{
				padding = 0;
				tableArray[row.Index + 1] = new string[visibleColumnCount];
				foreach (int index in indexMapping)
				{
					DataGridViewColumn column = dataGridView.Columns[index];
					if (column.Visible && !column.HeaderText.Equals(string.Empty))
					{
						// Sparkline cells export only their latest sample. Empty sparklines write
						// an empty slot, so the columns after them stay under their headers.
						if (dataGridView[column.Index, row.Index].ValueType.Name.Equals("Int32[]"))
						{
							int[] sparkline = dataGridView[column.Index, row.Index].Value as int[];
							if (sparkline != null && sparkline.Length > 0)
							{
								string value = sparkline[sparkline.Length - 1].ToString();
								if (value != null)
								{
									tableArray[row.Index + 1][padding++] = value;
								}
							}
							else
								tableArray[row.Index + 1][padding++] = string.Empty;
							continue;
						}
						// The formatted value is exported as the grid shows it, not the raw cell
						// value.
						string tempVal = dataGridView[column.Index, row.Index].FormattedValue.ToString();
						if (tempVal != null)
						{
							tableArray[row.Index + 1][padding++] = tempVal;
						}
					}
				}
			}
			return tableArray;
		}

		public override ReportType ReportType()
		{
			return RalnoVan.View.ReportType.Table;
		}

		public override string DisplayedName
		{
			get { return "Channel Table"; }
		}

		public override bool IsReportable()
		{
			return true;
		}
		/// <summary>
		/// An empty user description falls back to the default resource text. Setting a value saves
		/// it at once.
		/// </summary>
		public override string ReportText
		{
			get
			{
				string temp = Properties.Settings.Default.ChannelsTableUserDescription;
					if (temp == string.Empty)
						temp = Properties.Resources.ChannelsTableDefaultDescription;
				return temp;
			}
			set
			{
				Properties.Settings.Default.ChannelsTableUserDescription = value;
				Properties.Settings.Default.Save();
			}
		}
		public override string DefaultReportText
		{
			get { return Properties.Resources.ChannelsTableDefaultDescription; }
		}

	}
}
