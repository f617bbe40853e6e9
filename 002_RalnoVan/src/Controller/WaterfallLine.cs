using System;

namespace RalnoVan.Controller
{
    /// <summary>
    /// Describes a point in time in the sweeps.  Each line holds the information for a given sweep.
    /// </summary>
    public sealed class WaterfallLine
    {
        #region Properties
        private readonly int[] _rssi;

        public int[] Rssi { get { return _rssi; } }

        private readonly DateTime _time;

        public DateTime Timestamp { get { return _time; } }

        private readonly int _aggregateRssi;

        public int AggregateRssi
        {
            get { return _aggregateRssi; }
        }

        #endregion

        /// <summary>
        /// Public constructor for new WaterfallLine.
        /// </summary>
        /// <param name="time">Timestamp for this point in time.</param>
        /// <param name="averageRssi">The average RSSI object.</param>
        public WaterfallLine(DateTime time, int[] rssi, int averageRssi)
        {
            _time = time;
            // Stores the caller's array itself, so changes made to it later show up in Rssi.
            _rssi = rssi;
            _aggregateRssi = averageRssi;
        }
    }
}
