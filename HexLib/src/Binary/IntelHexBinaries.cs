/*
 * Declares two exceptions for binary work on Intel HEX records. The first has a fixed message for
 * an invalid records list. The second keeps the failing record, its index, a lower address and a
 * firmware size for callers to inspect.
 */
using System;

namespace HexLib.Binary
{
    public class IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException : Exception {
        public IntelHexBinariesOperationNotAllowedWithInvalidRecordsListException() : base("Operation not allowed when records list contains invalid records") {
        }
    }

    public class IntelHexBinariesHexToBinException : System.Exception {
        public IntelHexBinaryDataRecord Record { get; private set; }
        public int RecordIndex { get; private set; }
        public uint LowerAddress { get; private set; }
        public int FirmwareSize { get; private set; }

        /// <summary>
        /// The message prints the address as eight uppercase hex digits, so 496 appears as
        /// 0x000001F0; a null record throws before the body runs.
        /// </summary>
        public IntelHexBinariesHexToBinException(IntelHexBinaryDataRecord record, int recordIndex, uint lowerAddress, int firmwareSize)
            : base(String.Format("Error processing record {0} with address 0x{1}",
            recordIndex, record.Address.ToString("X8")))
        {
            Record = record;
            RecordIndex = recordIndex;
            LowerAddress = lowerAddress;
            FirmwareSize = firmwareSize;
        }
    }
}
