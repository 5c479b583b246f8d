/*
 * Checks the 5-byte header that opens a description structure, a 4-byte preambule followed by one
 * revision byte, and returns the revision when it is no higher than the caller's limit.
 * ParseDescription first cuts those 5 bytes out of the hex image at the given address.
 */
using System;
using HexLib.Binary;

namespace IglaLib
{
    internal static class HeaderParser
    {
        public const uint Preambule = 0xAABBCCDD;
        public const int HeaderSize = 4 + 1;

        public const int RevisionPos = 4;

        
        public static byte ParseHeader(byte maxSupportedRevision, byte[] data)
        {
            if (data == null || data.Length < 5)
                throw new ArgumentException("Invalid header data");

            // BitConverter reads in host byte order, so on a little-endian host the four stored
            // bytes must be the constant's bytes from lowest to highest.
            var preambuleCandidate = BitConverter.ToUInt32(data, 0);
            if (preambuleCandidate != Preambule) throw new ArgumentException("Header preambule not found");

            byte revison = data[RevisionPos];
            if (revison > maxSupportedRevision)
                throw new ArgumentException(string.Format("Invalid structure revision: {0}", data[RevisionPos].ToString()));

            return revison;
        }

        public static byte ParseDescription(byte MaxSupportedRevision, uint address, IntelHexBinaries binaries)
        {
            byte[] data;
            // A missing slice throws here, before the header is checked.
            if (!binaries.GetBinarySlice(address, HeaderParser.HeaderSize, out data))
                throw new ArgumentException("Header data not found");
            return ParseHeader(MaxSupportedRevision, data);
        }
    }
}
