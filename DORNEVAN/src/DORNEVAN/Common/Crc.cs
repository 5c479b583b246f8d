/*
 * Returns the two's-complement negation of the 16-bit byte sum; bytes 1 and 2 give 0xFFFD.
 */
namespace DORNEVAN.Common;

public static class Crc
{
    public static ushort CRC16(ReadOnlySpan<byte> data)
    {
        ushort crc = 0;

        foreach (byte b in data)
            crc += b;

        crc = (ushort)~crc; //NOT
        crc++;
        return crc;
    }
}
