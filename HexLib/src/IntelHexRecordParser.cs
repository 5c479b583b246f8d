/*
 * Declares the exceptions for parsing one Intel HEX text record. Each specific failure derives
 * from IntelHexRecordParserException, so callers can catch the base for any parse error or a
 * subclass for a single cause. Messages are fixed except for checksum and type, which format their
 * byte arguments through BinUtils.toHexString.
 */
using System;

namespace HexLib {
    public class IntelHexRecordParserException : Exception {
        public IntelHexRecordParserException(string message) : base(message) {
        }
    }

    public class IntelHexRecordParserPrefixException : IntelHexRecordParserException {
        public IntelHexRecordParserPrefixException() : base("Hex string must be started with \":\"") {
        }
    }

    public class IntelHexRecordParserMinLengthException : IntelHexRecordParserException {
        /// <summary>
        /// 11 is the shortest record: a colon plus two length, four address, two type and two
        /// checksum characters.
        /// </summary>
        public IntelHexRecordParserMinLengthException() : base("Hex string length must be more or equal to 11") {
        }
    }

    public class IntelHexRecordParserMaxLengthException : IntelHexRecordParserException {
        /// <summary>
        /// 521 is those 11 characters plus 255 data bytes at two hex characters each.
        /// </summary>
        public IntelHexRecordParserMaxLengthException() : base("Hex string length must be less or equal to 521") {
        }
    }

    public class IntelHexRecordParserLengthByteException : IntelHexRecordParserException {
        public IntelHexRecordParserLengthByteException() : base("Data length byte does not conform to full record length") {
        }
    }

    public class IntelHexRecordParserChecksumException : IntelHexRecordParserException {
        public IntelHexRecordParserChecksumException(byte declared, byte calculated) : base(String.Format("Checksum mismatch: declared: 0x{0}, calculated: 0x{1}", BinUtils.toHexString(declared), BinUtils.toHexString(calculated))) {
        }
    }

    public class IntelHexRecordParserUnsupportedTypeException : IntelHexRecordParserException {
        public IntelHexRecordParserUnsupportedTypeException(byte type) : base(String.Format("Unsupported record type: 0x{0}", BinUtils.toHexString(type))) {
        }
    }
}
