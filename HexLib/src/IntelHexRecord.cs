namespace HexLib {
    /// <summary>
    /// One line of an Intel HEX file.
    /// </summary>
    public abstract class IntelHexRecord {
    }

    /// <summary>
    /// Type 00: data at a 16-bit offset from the current extended linear address.
    /// </summary>
    public class IntelHexDataRecord : IntelHexRecord {
        public ushort Address { get; private set; }
        public byte[] Data { get; private set; }
        public byte DeclaredDataLength { get; private set; }
        public bool ValidDataLength => Data.Length == DeclaredDataLength;

        public IntelHexDataRecord(ushort address, byte[] data) {
            Address = address;
            Data = data;
            DeclaredDataLength = (byte)data.Length;
        }
    }

    /// <summary>
    /// Type 01: end of file.
    /// </summary>
    public class IntelHexEndOfFileRecord : IntelHexRecord {
    }

    /// <summary>
    /// Type 04: upper 16 bits of the address of the data records that follow.
    /// </summary>
    public class IntelHexExtendedLinearAddressRecord : IntelHexRecord {
        public ushort AddressHiWord { get; private set; }

        public IntelHexExtendedLinearAddressRecord(ushort addressHiWord) {
            AddressHiWord = addressHiWord;
        }
    }

    /// <summary>
    /// Type 05: the program entry point.
    /// </summary>
    public class IntelHexStartLinearAddressRecord : IntelHexRecord {
        public uint StartAddress { get; private set; }

        public IntelHexStartLinearAddressRecord(uint startAddress) {
            StartAddress = startAddress;
        }
    }

    /// <summary>
    /// Type 06 (not a standard Intel HEX type): the firmware CRC, two bytes, big-endian.
    /// </summary>
    public class IntelHexCRCRecord : IntelHexRecord {
        public ushort CRC { get; private set; }

        public IntelHexCRCRecord(ushort crc) {
            CRC = crc;
        }
    }
}
