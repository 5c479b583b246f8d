/*
 * Loads and checks a binary container whose first 24 bytes are a fixed header, followed by
 * metadata and binaries. FromBytes runs in order: parse the header and require the one supported
 * format revision, require the array length to equal the declared size, compare a CRC-32 over
 * everything after byte 24 with the header, then choose a metadata parser by the revision byte at
 * offset 24. Failures surface as XBinFileParserException subclasses; a successful parse keeps the
 * whole input as Binaries.
 */
using System;
using System.IO;
using System.Linq;
using System.Data.HashFunction.CRC;

namespace IglaLib.StmX
{
    /// <summary>
    /// Common base so callers can catch every failure of this parser in one handler; the subclasses
    /// carry no message or inner exception.
    /// </summary>
    public class XBinFileParserException : Exception
    {
        public XBinFileParserException()
        {
        }
    }

    public class XBinFileParserReadFileException : XBinFileParserException
    {
        public XBinFileParserReadFileException()
        {
        }
    }

    public class XBinFileParserInvalidFileSizeException : XBinFileParserException
    {
        public XBinFileParserInvalidFileSizeException()
        {
        }
    }

    public class XBinFileParserInvalidCrcException : XBinFileParserException
    {
        public XBinFileParserInvalidCrcException()
        {
        }
    }

    public class XBinFileParserParseMetadataException : XBinFileParserException
    {
        public XBinFileParserParseMetadataException()
        {
        }
    }

    public class XBinFileParserMaxFileFormatRevisionException : XBinFileParserException
    {
        public uint FormatRevision { get; private set; }
        public XBinFileParserMaxFileFormatRevisionException(uint formatRevision)
        {
            FormatRevision = formatRevision;
        }
    }

    public class XBinFileParserMaxMetadataRevisionException : XBinFileParserException
    {
        public byte Revision { get; private set; }
        public XBinFileParserMaxMetadataRevisionException(byte revision)
        {
            Revision = revision;
        }
    }

    public class XBinFileParser
    {
        /// <summary>
        /// The header revision must equal this exactly; metadata revisions 0 and 1 each get their
        /// own parser.
        /// </summary>
        public const uint MaxSupportedFileFormatRevision = 0;
        public const byte MaxSupportedMetadataRevison = 1;

        public HeaderSection Header { get; private set; }
        public MetadataSection Metadata { get; private set; }
        public byte[] Binaries { get; private set; }

        private XBinFileParser(HeaderSection header, MetadataSection metadata, byte[] binaries)
        {
            Header = header;
            Metadata = metadata;
            Binaries = binaries;
        }

        public static XBinFileParser FromData(string path)
        {
            byte[] data = ReadFile(path);
            return FromBytes(data);
        }

        public static XBinFileParser FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            HeaderSection header = ParseHeader(data);

            // Size is checked before the CRC so the checksum runs over exactly the bytes the
            // header declares.
            CheckFileSize(header, data);
            CheckFileCRC(header, data);

            MetadataSection metadata = ParseMetadata(header, data);

            return new XBinFileParser(header, metadata, data);
        }

        private static byte[] ReadFile(string path)
        {
            try
            {
                return File.ReadAllBytes(path);
            }
            catch
            {
                // Any read failure, such as a missing file or denied access, is replaced by this
                // exception without the original.
                throw new XBinFileParserReadFileException();
            }
        }

        private static HeaderSection ParseHeader(byte[] data)
        {
            // Ensures the 24-byte header region exists before HeaderSection is built from the
            // array.
            if (data.Length < 24)
                throw new XBinFileParserInvalidFileSizeException();

            HeaderSection header = new(data);

            if (header.FileFormatRevison != MaxSupportedFileFormatRevision)
                throw new XBinFileParserMaxFileFormatRevisionException(header.FileFormatRevison);

            return header;
        }

        private static void CheckFileSize(HeaderSection header, byte[] data)
        {
            if (data.Length != header.CompleteFileSize)
                throw new XBinFileParserInvalidFileSizeException();
        }

        private static void CheckFileCRC(HeaderSection header, byte[] data)
        {
            var crc_calc = CRCFactory.Instance.Create(CRCConfig.CRC32_POSIX);
            // Hashes every byte after the header, so no header byte is part of the sum; the 4-byte
            // result is read in machine byte order.
            var sh = crc_calc.ComputeHash(data.Skip(24).ToArray());
            uint data_crc = BitConverter.ToUInt32(sh.Hash, 0);

            if (data_crc != header.CRC)
                throw new XBinFileParserInvalidCrcException();
        }

        private static MetadataSection ParseMetadata(HeaderSection header, byte[] data)
        {
            int offset = 24;
            byte revision = data[offset];

            MetadataSectionParser parser = GetMetadataSectionParser(revision);
            // The chosen parser checks the declared metadata size before parsing, and any parsing
            // exception is rewrapped without its details.
            if (!parser.IsValidDataSize(header.MetadataSize))
                throw new XBinFileParserParseMetadataException();

            try
            {
                parser.ParseData(data, offset);
            }
            catch
            {
                throw new XBinFileParserParseMetadataException();
            }

            return parser.Info;
        }

        /// <summary>
        /// Unknown revisions throw with the revision value so callers can report it.
        /// </summary>
        internal static MetadataSectionParser GetMetadataSectionParser(byte revision) => revision switch 
        {
            0 => new MetadataSectionParserRev0(),
            1 => new MetadataSectionParserRev1(),
            _ => throw new XBinFileParserMaxMetadataRevisionException(revision),
        };
    }
}
