/*
 * Computes a 16-bit two's-complement sum: the bytes are added modulo 65536 and the total is
 * negated, so the bytes plus the checksum sum to zero; bytes 0x01 and 0x02 give 0xFFFD.
 */
using System.Runtime.CompilerServices;
using System.Numerics;

namespace DORNEVAN.Common;

public static class Crc
{
    public static ushort CRC16(ReadOnlySpan<byte> data)
    {
        ushort CRC = 0;
        for (int i = 0; i < data.Length; i++)
        {
            CRC += (ushort)data[i];
        }

        // With empty input, ~0 is 0xFFFF and the increment wraps it to 0.
        CRC = (ushort)(~CRC);
        CRC++;
        return CRC;
    }
}
