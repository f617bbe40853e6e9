using System;
using RalnoVan.Model.WiFi;

namespace RalnoVan.Controller
{
    /// <summary>
    /// An event args class used to communicate that the bounds of the data window have been altered
    /// </summary>
    public sealed class TimeSpanAlteredEventArgs : EventArgs
    {
        private readonly TimeSpan _myTimeSpan;

        public TimeSpanAlteredEventArgs(TimeSpan time)
        {
            _myTimeSpan = time;
        }
        /// <summary>
        /// The time value that the window's bounds were altered by
        /// </summary>
        public TimeSpan MyTimeSpan { get { return _myTimeSpan; } }
    }
}
