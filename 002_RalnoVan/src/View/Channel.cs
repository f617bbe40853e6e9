namespace RalnoVan.View
{
    /// <summary>
    /// One Wi-Fi or ZigBee channel: its number and band edges, and the statistics the channel
    /// table shows for it.
    /// </summary>
    public sealed class Channel
    {
        public Channel(int name, float minFreqMhz, float maxFreqMhz)
        {
            Name = name;
            MinFreqMhz = minFreqMhz;
            MaxFreqMhz = maxFreqMhz;
        }

        public int Name { get; private set; }
        public float MinFreqMhz { get; private set; }
        public float MaxFreqMhz { get; private set; }
        public float Average { get; set; }
        public float Current { get; set; }
        public float Max { get; set; }
        public float NoiseFloor { get; set; }
        public float DutyCycle { get; set; }
        public float Grade { get; set; }
        public int NumAPs { get; set; }
    }
}
