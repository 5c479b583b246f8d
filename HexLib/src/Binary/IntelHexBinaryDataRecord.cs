/*
 * Holds one data record at an absolute address with its bytes and the length it declares, which
 * may differ from the array's length.
 */
namespace HexLib.Binary {
    public class IntelHexBinaryDataRecord {
        public uint Address { get; private set; }

        public byte[] AddressData => BinUtils.toByteArray(Address);

        public byte[] Data { get; private set; }

        public byte DeclaredDataLength { get; private set; }

        public bool ValidDataLength => Data.Length == DeclaredDataLength;

        public IntelHexBinaryDataRecord(uint address, byte[] data) {
            Address = address;
            Data = data;
            // The cast keeps only the low 8 bits: a 300-byte array gives 44, so ValidDataLength is
            // false.
            DeclaredDataLength = (byte)Data.Length;
        }

        public IntelHexBinaryDataRecord(uint address, byte declaredDataLength, byte[] data) {
            Address = address;
            Data = data;
            DeclaredDataLength = declaredDataLength;
        }
    }
}
