using System;

namespace RalnoVan.Model
{
    /// <summary>
    /// One sweep: an RSSI index (0 .. MyRssiMax - 1 of the device model) for each reading, and the
    /// time it was taken.
    /// </summary>
    public sealed class SweepData
    {
        private readonly byte[] _readings;

        public SweepData(byte[] data) : this(data, DateTime.Now)
        {
        }

        public SweepData(byte[] data, DateTime timestamp)
        {
            _readings = data;
            MyTimestamp = timestamp;
        }

        public int Count
        {
            get { return _readings.Length; }
        }

        public int this[int index]
        {
            get { return _readings[index]; }
        }

        public DateTime MyTimestamp { get; private set; }

        /// <summary>
        /// The stored form: the timestamp's ticks (8 bytes, little-endian), then one byte per reading.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] blob = new byte[8 + _readings.Length];
            BitConverter.GetBytes(ByteEncoder.LittleEndian(MyTimestamp.Ticks)).CopyTo(blob, 0);
            _readings.CopyTo(blob, 8);
            return blob;
        }

        public static SweepData Deserialize(byte[] blob)
        {
            byte[] readings = new byte[blob.Length - 8];
            Array.Copy(blob, 8, readings, 0, readings.Length);
            return new SweepData(readings, new DateTime(ByteEncoder.LittleEndian(BitConverter.ToInt64(blob, 0))));
        }
    }
}
