using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace RalnoVan.View
{
    /// <summary>
    /// Table with one row per Wi-Fi or ZigBee channel of the analyser's range and one column per
    /// statistic that ChannelGridUnit computes. Its context menu switches the channel type.
    /// </summary>
    public sealed class ChannelGridView : DataGridView
    {
        private readonly Collection<Channel> _channels = new Collection<Channel>();
        private ChannelTypes _channelType;
        private float _minMhz;
        private float _maxMhz;

        public ChannelGridView()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            ReadOnly = true;
            RowHeadersVisible = false;
            EnableHeadersVisualStyles = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            foreach (string header in new[] { "Channel", "Average (dBm)", "Current (dBm)", "Max (dBm)", "Noise Floor (dBm)", "Duty Cycle (%)", "Grade", "APs" })
            {
                Columns[Columns.Add(header, header)].DefaultCellStyle.Format = "0.#";
            }
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Add("Wi-Fi Channels", null, delegate { ChannelType = ChannelTypes.Network; });
            ContextMenuStrip.Items.Add("ZigBee Channels", null, delegate { ChannelType = ChannelTypes.Zigbee; });
        }

        public Collection<Channel> Channels
        {
            get { return _channels; }
        }

        public DataGridView MyDataGridView
        {
            get { return this; }
        }

        public ChannelTypes ChannelType
        {
            get { return _channelType; }
            set
            {
                _channelType = value;
                Rebuild();
            }
        }

        public Color DarkHeaderColor
        {
            get { return GridColor; }
            set { GridColor = value; }
        }

        public Color LightHeaderColor
        {
            get { return ColumnHeadersDefaultCellStyle.BackColor; }
            set { ColumnHeadersDefaultCellStyle.BackColor = value; }
        }

        public void SetFrequencies(float minMhz, float maxMhz)
        {
            _minMhz = minMhz;
            _maxMhz = maxMhz;
            Rebuild();
        }

        /// <summary>
        /// Makes the channel list and the rows afresh for the channel type and range; the
        /// statistics start at zero until the next update, but a channel that stays keeps its
        /// access-point count, which only the next network batch renews.
        /// </summary>
        public void Rebuild()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(Rebuild));
                return;
            }
            lock (_channels)
            {
                var previous = new List<Channel>(_channels);
                _channels.Clear();
                ChannelFactory factory = new ChannelFactory(_minMhz, _maxMhz);
                if (ChannelType == ChannelTypes.Network)
                    factory.BuildNetworkCollection(_channels);
                else
                    factory.BuildZigbeeCollection(_channels);
                Rows.Clear();
                foreach (Channel channel in _channels)
                {
                    Channel kept = previous.Find(c => c.Name == channel.Name && c.MinFreqMhz == channel.MinFreqMhz);
                    if (kept != null)
                        channel.NumAPs = kept.NumAPs;
                    Rows.Add();
                }
                InvalidateChannelGrid();
            }
        }

        /// <summary>
        /// Copies the channels' current statistics into their rows.
        /// </summary>
        public void InvalidateChannelGrid()
        {
            for (int i = 0; i < _channels.Count && i < Rows.Count; i++)
            {
                Channel c = _channels[i];
                Rows[i].SetValues(c.Name, c.Average, c.Current, c.Max, c.NoiseFloor, c.DutyCycle, c.Grade, c.NumAPs);
            }
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            DefaultCellStyle.ForeColor = ForeColor;
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            BackgroundColor = DefaultCellStyle.BackColor = BackColor;
        }
    }
}
