/*
 * Represents the fixed 24-byte header that precedes a metadata block and a binaries block.
 * Revision, metadata size, binaries size and CRC are 32-bit values at offsets 0, 4, 8 and 12, and
 * the 64-bit hash is at offset 16.
 */
using System;
using System.IO;

namespace IglaLib.StmX
{
    public class HeaderSection
    {
        public const int DataSize = 24;

        public uint FileFormatRevison { get; set; }
        public uint MetadataSize { get; set; }

        public uint BinariesSize { get; set; }
        public uint CRC { get; set; }
        public ulong Hash { get; set; }

        /// <summary>
        /// Example: metadata 80 and binaries 4096 give 24 + 80 + 4096 = 4200 bytes.
        /// </summary>
        public int CompleteFileSize => DataSize + (int)MetadataSize + (int)BinariesSize;
        public HeaderSection() { }

        public HeaderSection(byte[] data)
        {
            // The constructor reads with BitConverter in host order, while Data writes with
            // BinaryWriter, which is always little-endian. The two agree on little-endian hosts.
            FileFormatRevison = BitConverter.ToUInt32(data, 0);
            MetadataSize = BitConverter.ToUInt32(data, 4);
            BinariesSize = BitConverter.ToUInt32(data, 8);
            CRC = BitConverter.ToUInt32(data, 12);
            Hash = BitConverter.ToUInt64(data, 16);
        }

        public byte[] Data()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(FileFormatRevison);
                    bw.Write(MetadataSize);
                    bw.Write(BinariesSize);
                    bw.Write(CRC);
                    bw.Write(Hash);
                }
                ms.Flush();
                return ms.ToArray();
            }
        }

    }// class.
}
