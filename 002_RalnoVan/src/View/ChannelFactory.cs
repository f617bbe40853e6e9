using System.Collections.ObjectModel;

namespace RalnoVan.View
{
    /// <summary>
    /// Builds the Wi-Fi and ZigBee channel lists for a frequency range: only channels whose band
    /// overlaps the range are added.
    /// </summary>
    public sealed class ChannelFactory
    {
        private readonly float _minFrequencyMhz;
        private readonly float _maxFrequencyMhz;

        public ChannelFactory(float minFrequencyMhz, float maxFrequencyMhz)
        {
            _minFrequencyMhz = minFrequencyMhz;
            _maxFrequencyMhz = maxFrequencyMhz;
        }

        /// <summary>
        /// 2.4 GHz channels 1-14 (22 MHz wide, centred at 2412 + 5(n-1), channel 14 at 2484) and
        /// the 5 GHz channels 36-64, 100-144 and 149-165 (20 MHz wide, centred at 5000 + 5n).
        /// </summary>
        public Collection<Channel> BuildNetworkCollection(Collection<Channel> channels)
        {
            for (int n = 1; n <= 14; n++)
            {
                Add(channels, n, n == 14 ? 2484 : 2407 + 5 * n, 11);
            }
            for (int n = 36; n <= 165; n += n == 64 ? 36 : n == 144 ? 5 : 4)
            {
                Add(channels, n, 5000 + 5 * n, 10);
            }
            return channels;
        }

        /// <summary>
        /// ZigBee channels 11-26, 2 MHz wide, centred at 2405 + 5(k-11).
        /// </summary>
        public Collection<Channel> BuildZigbeeCollection(Collection<Channel> channels)
        {
            for (int k = 11; k <= 26; k++)
            {
                Add(channels, k, 2405 + 5 * (k - 11), 1);
            }
            return channels;
        }

        private void Add(Collection<Channel> channels, int name, float centerMhz, float halfWidthMhz)
        {
            if (centerMhz + halfWidthMhz > _minFrequencyMhz && centerMhz - halfWidthMhz < _maxFrequencyMhz)
            {
                channels.Add(new Channel(name, centerMhz - halfWidthMhz, centerMhz + halfWidthMhz));
            }
        }
    }
}
