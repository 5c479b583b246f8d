/*
 * Computes a two's-complement 16-bit checksum: bytes are summed modulo 65536, then negated. For
 * example, bytes 0x01 and 0x02 give 0xFFFD.
 */
namespace HexLib.CRC {
    public static class CRCCalculator {
        public static ushort CRC16(byte[] data) {
            ushort checked_sum = 0;
            for (int i = 0; i < data.Length; i++) checked_sum = (ushort)(checked_sum + data[i]);
            checked_sum = (ushort)~checked_sum;
            checked_sum++;
            return checked_sum;
        }
    }
}
