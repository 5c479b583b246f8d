/*
 * Computes a running CRC-32 in the common reflected form (polynomial 0xEDB88320, all-ones start,
 * inverted result) over data fed in pieces, which Reset restarts.
 */
using System;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU
{
    internal sealed class DFUCRC32
    {
        const uint polinomial = 0xEDB88320;
        
        public uint Value { get; private set; }

        public DFUCRC32()
        {
            Reset();
        }

        public void Update(ReadOnlySpan<byte> data)
        {
            // Undoing the previous final inversion lets several Update calls give the same CRC as
            // one call over the joined bytes.
            Value = ~Value;

            for (int i = 0; i < data.Length; i++)
            {
                Value = Value ^ data[i];
                for (uint j = 8; j > 0; --j)
                {
                    // 0u - (Value & 1) is all ones when the low bit is set and zero otherwise, so
                    // the polynomial is XORed in without a branch.
                    Value = (Value >> 1) ^ (polinomial & (0u - (Value & 1)));
                }
            }
            Value = ~Value;
        }

        public void Reset()
        {
            Value = 0;
        }
    }
}
