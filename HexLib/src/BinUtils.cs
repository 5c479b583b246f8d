using System;
using System.Globalization;

namespace HexLib {
    /// <summary>
    /// Conversions between numbers, bytes and hex text. Multi-byte values are big-endian, as in the
    /// Intel HEX fields.
    /// </summary>
    public static class BinUtils {
        public static string toHexString(byte value) {
            return value.ToString("X2");
        }

        public static string toHexString(uint value) {
            return value.ToString("X8");
        }

        public static byte[] toByteArray(ushort value) {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static byte[] toByteArray(uint value) {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        public static ushort UInt16FromByteArray(byte[] data, int index) {
            return (ushort)(data[index] << 8 | data[index + 1]);
        }

        public static uint UInt32FromByteArray(byte[] data, int index) {
            return (uint)UInt16FromByteArray(data, index) << 16 | UInt16FromByteArray(data, index + 2);
        }

        public static ushort HIWORD(uint value) {
            return (ushort)(value >> 16);
        }

        public static ushort LOWORD(uint value) {
            return (ushort)value;
        }

        /// <summary>
        /// An image of the given size filled with 0xFF, the value of erased flash.
        /// </summary>
        public static byte[] FirmwareArray(int size) {
            byte[] result = new byte[size];
            Array.Fill(result, (byte)0xFF);
            return result;
        }

        public static byte ByteFromHexString(string hex) {
            if (hex == null || hex.Length != 2 || !byte.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte result))
                throw new BinUtilsConversionException(String.Format("Invalid hex byte: \"{0}\"", hex));
            return result;
        }
    }
}
