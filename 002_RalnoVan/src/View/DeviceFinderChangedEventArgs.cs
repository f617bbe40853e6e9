using System;

namespace RalnoVan.View
{
    /// <summary>
    /// The reading indexes of the band picked with "Find this signal".
    /// </summary>
    public sealed class DeviceFinderChangedEventArgs : EventArgs
    {
        public DeviceFinderChangedEventArgs(int startFreqIndex, int stopFreqIndex)
        {
            MyStartFreqIndex = startFreqIndex;
            MyStopFreqIndex = stopFreqIndex;
        }

        public int MyStartFreqIndex { get; private set; }
        public int MyStopFreqIndex { get; private set; }
    }
}
