/*
 * Plots the signal strength of each access point over time as one line per MAC address, with a
 * color legend on the right. New records from the data window's NetworkDataAlteredEvent go through
 * UpdateNetworkGraph, which finds or adds the line for each record and appends a point. When the
 * window's time span changes, the lines are cleared and rebuilt from the stored records that fall
 * inside the window. A network scan start wipes the lines, and AP check events toggle a line's
 * visibility and color. Close detaches every handler the constructor attached.
 */
namespace RalnoVan.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using RalnoVan.Controller;
    using RalnoVan.Model;
    using RalnoVan.Model.WiFi;
    using RalnoVan.Properties;

    public sealed class NetworkGraphUnit : ChanalyzerBaseView
    {
        private IContainer components;
        private Label label1;
        private TimeCourseGraph myTimeCourseGraph;
        private NetworksLegend myNetworksLegend;
        /// <summary>
        /// MAC value of the record being processed, shared across the steps of the
        /// UpdateNetworkGraph loop.
        /// </summary>
        private long networkId;
        /// <summary>
        /// Counts processed records to pick a fallback color. It is reset only when a scan starts.
        /// </summary>
        private uint colorSelect;

        public NetworkGraphUnit()
        {
            this.InitializeComponent();
            // These handlers are registered on singletons, so they live until Close removes them.
            NetworkController.Instance.MyNetworkInterfaceSelectorToolstrip.NetworkScanStartEvent += new EventHandler<EventArgs>(this.NetworkControllerUnit_NetworkScanStartEvent);
            // Placeholder head time; UpdateNetworkGraph replaces it with the data window's head
            // time once data exists.
            this.myTimeCourseGraph.MyHeadTime = new DateTime(0x7b7, 6, 14, 4, 0x2f, 0, 0);
            this.myTimeCourseGraph.MyTimeSpan = DataPlayer.Instance.MyDataWindow.MyTimeSpan;
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent += new EventHandler<TimeSpanAlteredEventArgs>(this.DataWindow_TimeSpanAlteredEvent);
            DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent += new EventHandler<DataWindowDataEventArgs<NetworkData>>(this.DataWindow_NetworkDataAlteredEvent);
        }

        /// <summary>
        /// The graph fills the control, the legend is docked right, and label1 is a hidden centered
        /// overlay. The magnitude range starts at -100 to -45 dBm. label1 is added first so it sits
        /// above the graph in z-order, and the legend, added last, takes its right strip before the
        /// fill graph takes the rest.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(NetworkGraphUnit));
            this.myTimeCourseGraph = new TimeCourseGraph();
            this.myNetworksLegend = new NetworksLegend();
            this.label1 = new Label();
            base.SuspendLayout();
            this.myTimeCourseGraph.BackColor = Color.FromArgb(10, 10, 10);
            this.myTimeCourseGraph.Cursor = Cursors.Default;
            this.myTimeCourseGraph.Dock = DockStyle.Fill;
            this.myTimeCourseGraph.ForeColor = Color.ForestGreen;
            this.myTimeCourseGraph.Location = new Point(0, 0);
            this.myTimeCourseGraph.MyHeadTime = new DateTime(0x7b7, 6, 14, 4, 0x2f, 0, 0);
            this.myTimeCourseGraph.MyHighQualityFlag = false;
            this.myTimeCourseGraph.MyLineWidth = 2;
            this.myTimeCourseGraph.MyMaxMagnitude = -45f;
            this.myTimeCourseGraph.MyMinMagnitude = -100f;
            this.myTimeCourseGraph.MySelectedWidth = 3;
            this.myTimeCourseGraph.MyShowLabelsFlag = false;
            this.myTimeCourseGraph.MyShowMinuteLinesFlag = true;
            this.myTimeCourseGraph.MyTimeSpan = TimeSpan.Parse("00:10:00");
            this.myTimeCourseGraph.MyUnitLabel = "dBm";
            this.myTimeCourseGraph.Name = "myTimeCourseGraph";
            this.myTimeCourseGraph.Padding = new Padding(4, 12, 12, 4);
            this.myTimeCourseGraph.Size = new Size(0x2cb, 0x129);
            this.myTimeCourseGraph.TabIndex = 0;
            this.myNetworksLegend.BackColor = Color.Black;
            this.myNetworksLegend.Dock = DockStyle.Right;
            this.myNetworksLegend.Location = new Point(0x2cb, 0);
            this.myNetworksLegend.Name = "myNetworksLegend";
            this.myNetworksLegend.Size = new Size(0x1c, 0x129);
            this.myNetworksLegend.TabIndex = 1;
            this.label1.Anchor = AnchorStyles.None;
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Black;
            this.label1.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.ForeColor = Color.White;
            this.label1.Location = new Point(0xd3, 0x72);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x153, 0x20);
            this.label1.TabIndex = 2;
            this.label1.Text = manager.GetString("label1.Text");
            this.label1.TextAlign = ContentAlignment.TopCenter;
            this.label1.Visible = false;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.myTimeCourseGraph);
            this.Controls.Add(this.myNetworksLegend);
            base.Name = "NetworkGraphUnit";
            base.Size = new Size(0x2e7, 0x129);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private TimeCourseGraph MyTimeCourseGraph
        {
            get
            {
                return this.myTimeCourseGraph;
            }
            set
            {
                this.myTimeCourseGraph = value;
            }
        }

        private NetworksLegend MyNetworksLegend
        {
            get
            {
                return this.myNetworksLegend;
            }
            set
            {
                this.myNetworksLegend = value;
            }
        }

        private long MyNetworkId
        {
            get
            {
                return this.networkId;
            }
            set
            {
                this.networkId = value;
            }
        }

        private uint MyColorSelect
        {
            get
            {
                return this.colorSelect;
            }
            set
            {
                this.colorSelect = value;
            }
        }

        public override string ReportText
        {
            get
            {
                // An empty stored description falls back to the resource default. The setter saves
                // settings immediately.
                string myReportText = Settings.Default.NetworkGraphViewUserDescription;
                if (myReportText == string.Empty)
                {
                    myReportText = RalnoVan.Properties.Resources.NetworkGraphViewDefaultDescription;
                }
                return myReportText;
            }
            set
            {
                Settings.Default.NetworkGraphViewUserDescription = value;
                Settings.Default.Save();
            }
        }

        public override string DefaultReportText
        {
            get
            {
                return RalnoVan.Properties.Resources.NetworkGraphViewDefaultDescription;
            }
        }

        public override string DisplayedName
        {
            get
            {
                return "Network View";
            }
        }

        /// <summary>
        /// Replays stored records whose timestamps lie in (tail, head] of the data window, oldest
        /// first. The queries are deferred, so the head and tail are read when Count and the
        /// regraph enumerate them. When no record falls in the window, the existing lines are left
        /// untouched.
        /// </summary>
        private void DataWindow_TimeSpanAlteredEvent(object sender, TimeSpanAlteredEventArgs e)
        {
            IEnumerable<NetworkData> collection = IncomingNetworkDataCollection.Instance;
            IEnumerable<NetworkData> source = from n in collection
                where n.MyTimestamp <= DataPlayer.Instance.MyDataWindow.MyHeadTime
                select n;
            IEnumerable<NetworkData> source2 = from n in source
                where n.MyTimestamp > DataPlayer.Instance.MyDataWindow.MyTailTime
                select n;
            source2 = from n in source2 orderby n.MyTimestamp select n;
            if (source2.Count<NetworkData>() >= 1)
            {
                this.RegraphNetworkData(e.MyTimeSpan, source2);
            }
        }

        private void DataWindow_NetworkDataAlteredEvent(object sender, DataWindowDataEventArgs<NetworkData> e)
        {
            this.UpdateNetworkGraph(e.AddedData);
        }

        /// <summary>
        /// Copies the checked AP's Graph flag and color onto its line. It does nothing if no line
        /// exists for that MAC. label1 is then shown only when every line is hidden.
        /// </summary>
        public void NetworkGridUnit_ApCheckedEvent(object sender, ApCheckedEventArgs e)
        {
            TimeCourseGraph.TimeCourseLine timeCourseLine = this.MyTimeCourseGraph[e.MyAccessPoint.MacAddress.MyValue];
            if (timeCourseLine != null)
            {
                this.MyTimeCourseGraph[e.MyAccessPoint.MacAddress.MyValue].MyVisibleFlag = e.MyAccessPoint.Graph;
                this.MyTimeCourseGraph[e.MyAccessPoint.MacAddress.MyValue].MyColor = e.MyAccessPoint.MyColor;
                this.MyNetworksLegend.Invalidate();
                bool flag = true;
                foreach (KeyValuePair<long, TimeCourseGraph.TimeCourseLine> pair in this.MyTimeCourseGraph.Lines)
                {
                    if (pair.Value.MyVisibleFlag)
                    {
                        flag = false;
                        break;
                    }
                }
                this.label1.Visible = flag;
            }
        }

        /// <summary>
        /// Clearing the lines and zeroing the color counter makes fallback colors restart from the
        /// first entry of ApColors on the next scan.
        /// </summary>
        public void NetworkControllerUnit_NetworkScanStartEvent(object sender, EventArgs e)
        {
            this.MyTimeCourseGraph.ClearLines();
            this.MyColorSelect = 0;
            this.MyNetworksLegend.Invalidate();
        }

        /// <summary>
        /// Removal with fresh delegates works because delegates compare equal by target and method.
        /// </summary>
        public void Close()
        {
            NetworkController.Instance.MyNetworkInterfaceSelectorToolstrip.NetworkScanStartEvent -= new EventHandler<EventArgs>(this.NetworkControllerUnit_NetworkScanStartEvent);
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent -= new EventHandler<TimeSpanAlteredEventArgs>(this.DataWindow_TimeSpanAlteredEvent);
            DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent -= new EventHandler<DataWindowDataEventArgs<NetworkData>>(this.DataWindow_NetworkDataAlteredEvent);
            if (this.MyTimeCourseGraph != null)
            {
                this.MyTimeCourseGraph.Dispose();
            }
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// Does nothing while the data window holds no data. Otherwise it moves the graph head to
        /// the window head before adding points.
        /// </summary>
        public void UpdateNetworkGraph(IEnumerable<NetworkData> dataList)
        {
            if (DataPlayer.Instance.MyDataWindow.MyDataCount != 0)
            {
                DateTime myHeadTime = DataPlayer.Instance.MyDataWindow.MyHeadTime;
                this.MyTimeCourseGraph.MyHeadTime = myHeadTime;
                if (dataList != null)
                {
                    foreach (NetworkData data in dataList)
                    {
                        if (data.MyMacAddress != null)
                        {
                            this.MyNetworkId = data.MyMacAddress.MyValue;
                            DateTime myTimestamp = data.MyTimestamp;
                            // For a MAC with no line yet, myTimestamp keeps the record's own time,
                            // so the gap below is zero and the null line is never indexed.
                            if ((this.MyTimeCourseGraph[this.MyNetworkId] != null) && (this.MyTimeCourseGraph[this.MyNetworkId].MyPointsList.Count >= 1))
                            {
                                myTimestamp = this.MyTimeCourseGraph[this.MyNetworkId].MyPointsList[this.MyTimeCourseGraph[this.MyNetworkId].MyPointsList.Count - 1].MyTimestamp;
                            }
                            // After more than 10 s of silence, a point at -101 is added 1 ms
                            // before the new one. That value is below the -100 minimum, so the
                            // line drops off the bottom and shows a break. Example: last point at
                            // 12:00:00 and a new record at 12:00:15 adds -101 at 12:00:14.999.
                            if (data.MyTimestamp.Subtract(myTimestamp).TotalSeconds > 10)
                            {
                                this.MyTimeCourseGraph[this.MyNetworkId].AddPoint(-101f, data.MyTimestamp.AddMilliseconds(-1.0));
                            }
                            // The fallback color cycles through ApColors by the record counter,
                            // not by network. With 8 colors, a counter of 9 picks index 1. A seen
                            // AP's own color replaces it.
                            Color myColor = Utilities.ApColors[this.MyColorSelect % Utilities.ApColors.Length];
                            // The controller adds to SeenAPs and the data model under this lock.
                            lock (NetworkController.Instance.MyDataModel)
                            foreach (AccessPoint point in NetworkController.Instance.SeenAPs)
                            {
                                if (point.MacAddress.MyValue == this.MyNetworkId)
                                {
                                    myColor = point.MyColor;
                                    break;
                                }
                            }
                            // Called for every record, whether or not the line already exists.
                            this.MyTimeCourseGraph.AddLine(this.MyNetworkId, myColor, false, data.Ssid);
                            // No break here, so if several model entries share the MAC, the last
                            // one decides visibility.
                            lock (NetworkController.Instance.MyDataModel)
                            foreach (AccessPoint point2 in NetworkController.Instance.MyDataModel)
                            {
                                if (point2.MacAddress.MyValue == this.MyNetworkId)
                                {
                                    this.MyTimeCourseGraph[this.MyNetworkId].MyVisibleFlag = point2.Graph;
                                }
                            }
                            this.MyTimeCourseGraph[this.MyNetworkId].AddPoint(data.Rssi, data.MyTimestamp);
                            // Only visible lines can raise the ceiling. With an integer Rssi of
                            // -42, it becomes (-8 + 2) * 5 = -30, leaving headroom above the
                            // reading. The ceiling is never lowered here.
                            if (this.MyTimeCourseGraph[this.MyNetworkId].MyVisibleFlag && (data.Rssi > this.MyTimeCourseGraph.MyMaxMagnitude))
                            {
                                this.MyTimeCourseGraph.MyMaxMagnitude = (((data.Rssi / 5) + 2) * 5);
                            }
                            this.MyColorSelect++;
                        }
                    }
                    // The legend is handed the graph's live line collection, not a copy made here.
                    this.MyNetworksLegend.MyNetworkDataList = this.MyTimeCourseGraph.Lines.Values;
                }
                this.MyTimeCourseGraph.Invalidate();
            }
        }

        /// <summary>
        /// The graph is rendered at the full width minus the legend width, and the legend at its
        /// current size beside it. Example: width 800 with a 28-pixel legend draws the graph 772
        /// wide and the legend at x = 772. The caller owns the returned bitmap.
        /// </summary>
        public override Image GetReportImage(bool xAxisVisible, ColorScheme scheme, int width, int height)
        {
            int networksLegendWidth = width - this.MyNetworksLegend.Width;
            Bitmap image = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(image);
            graphics.Clear(scheme.BackColor);
            using (Image graphImage = this.MyTimeCourseGraph.GetReportImage(scheme, networksLegendWidth, height))
                graphics.DrawImage(graphImage, 0, 0);
            using (Image legendImage = this.MyNetworksLegend.GetReportImage(scheme, this.MyNetworksLegend.Width, this.MyNetworksLegend.Height))
                graphics.DrawImage(legendImage, networksLegendWidth, 0);
            if (ApplicationProperties.IsTrial)
            {
                SpectrumAnalyzerView.DrawWatermark(graphics, new Rectangle(0, 0, width, height), this.Font, scheme);
            }
            graphics.Dispose();
            return image;
        }

        public override bool IsReportable()
        {
            return true;
        }

        /// <summary>
        /// Replays the range into empty lines and sets the span afterwards. Unlike ClearLines, it
        /// keeps the current magnitude ceiling and legend list until UpdateNetworkGraph reassigns
        /// the list.
        /// </summary>
        public void RegraphNetworkData(TimeSpan timeSpan, IEnumerable<NetworkData> range)
        {
            this.MyTimeCourseGraph.Lines.Clear();
            this.UpdateNetworkGraph(range);
            this.MyTimeCourseGraph.MyTimeSpan = timeSpan;
        }

        /// <summary>
        /// Also restores the -45 ceiling and gives the legend an empty list, so nothing stale is
        /// drawn.
        /// </summary>
        public void ClearLines()
        {
            this.MyTimeCourseGraph.Lines.Clear();
            this.MyTimeCourseGraph.MyMaxMagnitude = -45f;
            this.MyNetworksLegend.MyNetworkDataList = new List<TimeCourseGraph.TimeCourseLine>();
            this.MyNetworksLegend.Invalidate();
        }
    }
}
