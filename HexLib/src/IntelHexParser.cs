using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace HexLib {
    /// <summary>
    /// Reads an Intel HEX file into its records. Besides the standard types 00, 01, 04 and 05 it
    /// reads two types of its own: 06, the firmware CRC (IntelHexCRCRecord), and 07, the
    /// metainformation of an encrypted firmware (the data of all 07 records joined in file order).
    /// </summary>
    public class IntelHexParser {
        public const byte DataRecordType = 0x00;
        public const byte EndOfFileRecordType = 0x01;
        public const byte ExtendedLinearAddressRecordType = 0x04;
        public const byte StartLinearAddressRecordType = 0x05;
        public const byte CRCRecordType = 0x06;
        public const byte MetainformationRecordType = 0x07;

        public List<IntelHexRecord> Records { get; private set; } = new List<IntelHexRecord>();

        /// <summary>
        /// False when a line could not be read as a record; Records then holds the lines before it.
        /// </summary>
        public bool Valid { get; private set; }

        public bool IsEncriptedFirmware => metainformation.Count > 0;

        private readonly List<byte> metainformation = new List<byte>();

        /// <summary>
        /// Metainformation of an encrypted firmware; null for a plain one.
        /// </summary>
        public byte[] GetMetainformationData() {
            return IsEncriptedFirmware ? metainformation.ToArray() : null;
        }

        /// <summary>
        /// With throwOnError a malformed line throws its IntelHexRecordParserException (or
        /// BinUtilsConversionException); without it the result is returned with Valid false.
        /// </summary>
        public static async Task<IntelHexParser> FromFileAsync(string path, bool throwOnError, CancellationToken ct) {
            string[] lines = await File.ReadAllLinesAsync(path, ct).ConfigureAwait(false);
            IntelHexParser parser = new IntelHexParser();
            try {
                foreach (string line in lines) {
                    if (line.Trim().Length > 0) parser.ParseLine(line.Trim());
                }
                parser.Valid = true;
            }
            catch (Exception e) when (!throwOnError && (e is IntelHexRecordParserException || e is BinUtilsConversionException)) {
                parser.Valid = false;
            }
            return parser;
        }

        private void ParseLine(string line) {
            if (line[0] != ':') throw new IntelHexRecordParserPrefixException();
            if (line.Length < 11) throw new IntelHexRecordParserMinLengthException();
            if (line.Length > 521) throw new IntelHexRecordParserMaxLengthException();
            byte length = BinUtils.ByteFromHexString(line.Substring(1, 2));
            if (line.Length != 11 + length * 2) throw new IntelHexRecordParserLengthByteException();

            byte[] bytes = new byte[length + 5];
            byte sum = 0;
            for (int i = 0; i < bytes.Length; i++) {
                bytes[i] = BinUtils.ByteFromHexString(line.Substring(1 + i * 2, 2));
                if (i < bytes.Length - 1) sum += bytes[i];
            }
            byte declared = bytes[bytes.Length - 1];
            byte calculated = (byte)-sum;
            if (declared != calculated) throw new IntelHexRecordParserChecksumException(declared, calculated);

            ushort address = BinUtils.UInt16FromByteArray(bytes, 1);
            byte type = bytes[3];
            byte[] data = new byte[length];
            Array.Copy(bytes, 4, data, 0, length);
            switch (type) {
                case DataRecordType: Records.Add(new IntelHexDataRecord(address, data)); break;
                case EndOfFileRecordType: Records.Add(new IntelHexEndOfFileRecord()); break;
                case ExtendedLinearAddressRecordType when length == 2: Records.Add(new IntelHexExtendedLinearAddressRecord(BinUtils.UInt16FromByteArray(data, 0))); break;
                case StartLinearAddressRecordType when length == 4: Records.Add(new IntelHexStartLinearAddressRecord(BinUtils.UInt32FromByteArray(data, 0))); break;
                case CRCRecordType when length == 2: Records.Add(new IntelHexCRCRecord(BinUtils.UInt16FromByteArray(data, 0))); break;
                case MetainformationRecordType: metainformation.AddRange(data); break;
                default: throw new IntelHexRecordParserUnsupportedTypeException(type);
            }
        }
    }
}
