/*
 * Converts integers and floating-point values between the machine's byte order and an explicit
 * big-endian or little-endian order. BigEndian swaps bytes only when the host is little-endian,
 * and LittleEndian only when the host is big-endian; otherwise the value comes back unchanged.
 * Swapping twice restores the value, so each method converts both to and from its named order.
 */
using System;

namespace RalnoVan.Model
{
    public static class ByteEncoder
    {
        /// <summary>
        /// This value is read once from BitConverter, and it alone decides whether any conversion
        /// swaps.
        /// </summary>
        private static readonly bool IsLittleEndian
            = BitConverter.IsLittleEndian;

        #region BigEndian methods

        public static ushort BigEndian(ushort value)
        {
            return IsLittleEndian ? SwapBytes(value) : value;
        }

        public static uint BigEndian(uint value)
        {
            return IsLittleEndian ? SwapBytes(value) : value;
        }

        public static ulong BigEndian(ulong value)
        {
            return IsLittleEndian ? SwapBytes(value) : value;
        }

        public static short BigEndian(short value)
        {
            return IsLittleEndian ? SwapBytes(value) : value;
        }

        public static int BigEndian(int value)
        {
            return IsLittleEndian ? SwapBytes(value) : value;
        }

        public static long BigEndian(long value)
        {
            return IsLittleEndian ? SwapBytes(value) : value;
        }

        public static float BigEndian(float value)
        {
            return IsLittleEndian ? SwapBytes(value) : value;
        }

        public static double BigEndian(double value)
        {
            return IsLittleEndian ? SwapBytes(value) : value;
        }

        #endregion BigEndian methods

        #region LittleEndian methods

        public static ushort LittleEndian(ushort value)
        {
            return IsLittleEndian ? value : SwapBytes(value);
        }

        public static uint LittleEndian(uint value)
        {
            return IsLittleEndian ? value : SwapBytes(value);
        }

        public static ulong LittleEndian(ulong value)
        {
            return IsLittleEndian ? value : SwapBytes(value);
        }

        public static short LittleEndian(short value)
        {
            return IsLittleEndian ? value : SwapBytes(value);
        }

        public static int LittleEndian(int value)
        {
            return IsLittleEndian ? value : SwapBytes(value);
        }

        public static long LittleEndian(long value)
        {
            return IsLittleEndian ? value : SwapBytes(value);
        }

        public static float LittleEndian(float value)
        {
            return IsLittleEndian ? value : SwapBytes(value);
        }

        public static double LittleEndian(double value)
        {
            return IsLittleEndian ? value : SwapBytes(value);
        }

        #endregion LittleEndian methods

        #region SwapBytes methods

        /// <summary>
        /// For example, 0x1234 becomes 0x3412.
        /// </summary>
        public static ushort SwapBytes(ushort value)
        {
            return ((ushort)(((value & 0xff00u) >> 8) |
                             ((value & 0x00ffu) << 8)));
        }

        /// <summary>
        /// Each mask picks one byte and the shift moves it to the mirrored position, so 0x11223344
        /// becomes 0x44332211.
        /// </summary>
        public static uint SwapBytes(uint value)
        {
            return ((value & 0xff000000u) >> 24) |
                   ((value & 0x00ff0000u) >> 8) |
                   ((value & 0x0000ff00u) << 8) |
                   ((value & 0x000000ffu) << 24);
        }

        /// <summary>
        /// 64-bit values are reversed through their BitConverter byte array instead of masks.
        /// GetBytes and ToUInt64 use the same host order, so reversing the array reverses the
        /// value.
        /// </summary>
        public static ulong SwapBytes(ulong value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return BitConverter.ToUInt64(bytes, 0);
        }

        /// <summary>
        /// The cast goes through the unsigned form to keep the bit pattern: -2 (0xFFFE) becomes
        /// 0xFEFF, which reads back as -257.
        /// </summary>
        public static short SwapBytes(short value)
        {
            return (short)SwapBytes((ushort)value);
        }

        /// <summary>
        /// This uses the same cast pattern as the short overload, with the 32-bit swap.
        /// </summary>
        public static int SwapBytes(int value)
        {
            return (int)SwapBytes((uint)value);
        }

        public static long SwapBytes(long value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return BitConverter.ToInt64(bytes, 0);
        }

        /// <summary>
        /// The raw IEEE bytes of the float are swapped, so the result only makes sense as a number
        /// once it is swapped back or read in the other byte order.
        /// </summary>
        public static float SwapBytes(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);
        }

        public static double SwapBytes(double value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return BitConverter.ToDouble(bytes, 0);
        }

        #endregion SwapBytes methods
    }
}
