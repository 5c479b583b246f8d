/*
 * Reads and writes the fixed-layout bootloader description block stored in a firmware image.
 * BootloaderInfoFactory finds the block, either at an address derived from a device type or at one
 * given directly. It reads the block's first byte as the structure revision and picks the parser
 * that knows that layout; the parser then reads exactly DataSize bytes from the same address into
 * a fresh BootloaderInfo. Data() writes the same layout back in the same order, so a parsed Info
 * can be edited and serialised again. DescriptorInfo is a separate four-byte record with its own
 * read, write and display helpers.
 */
using Author.GlobalConf;
using HexLib;
using HexLib.Binary;
using System;
using System.Text;

namespace IglaLib
{
    /// <summary>
    /// Represents the data recorded in the memory area bootloader description
    /// </summary>
    public class BootloaderInfo
    {
        /// <summary>
        /// Internal, so code outside this assembly cannot create one; ParseData creates a new
        /// instance before every parse.
        /// </summary>
        internal BootloaderInfo() { }

        /// <summary>
        /// The structure revision is read from the block's first byte and selects the layout:
        /// revision 0 is 27 bytes and revision 1 is 30.
        /// </summary>
        public byte Revision { get; protected internal set; }
        public NumericVersion Version { get; protected internal set; }
        /// <summary>
        /// Unlike the other fields, FlashingTime and DeviceType have public setters, so callers can
        /// change them before serialising again with Data().
        /// </summary>
        public FlashingDateTime FlashingTime { get; set; }
        public uint Baudrate { get; protected internal set; }

        /// <summary>
        /// Unused byte. Reserved for future use. 
        /// </summary>
        public byte Reserved { get; protected internal set; }

        /// <summary>
        /// Only the revision 1 layout fills this. After a revision 0 parse it keeps its default
        /// value, and revision 0 Data() does not write it.
        /// </summary>
        public DEVICE_TYPE DeviceType { get; set; }
    }

    /// <summary>
    /// Base class for BootloaderInfo parsers
    /// </summary>
    public abstract class BootloaderInfoParser
    {
        public abstract byte Revision { get; }
        public abstract int DataSize { get; }
        /// <summary>
        /// This is the absolute address the block was read from, and the factory sets it.
        /// DescriptionAddressDefined treats zero as not set.
        /// </summary>
        public uint DescriptionAddress { get; internal set; }
        public bool DescriptionAddressDefined => DescriptionAddress != 0;

        /// <summary>
        /// ParseData replaces this on every call, so a reference taken before a re-parse keeps the
        /// old values.
        /// </summary>
        public BootloaderInfo Info { get; set; }

        public BootloaderInfoParser() { }

        /// <summary>
        /// A new BootloaderInfo is always created first, so no value from an earlier parse carries
        /// over into this one. The revision-specific parseData then fills it. data must start with
        /// the revision byte and hold at least DataSize bytes; otherwise the indexing or the
        /// BitConverter reads throw.
        /// </summary>
        public void ParseData(byte[] data)
        {
            Info = new BootloaderInfo();
            parseData(data);
        }
        protected abstract void parseData(byte[] data);

        /// <summary>
        ///  Converts BootloaderInfo to binary.
        /// </summary>
        public abstract byte[] Data();
    }

    /// <summary>
    /// Набор данных размещаемых в области описания загрузчика (bootloader)
    /// </summary>
    public class BootloaderInfoParserRev0 : BootloaderInfoParser
    {
        /// <summary>
        /// Layout: revision (1) + version (4) + flashing time (18) + baud rate (4) = 27 bytes.
        /// </summary>
        public override byte Revision => 0;
        public override int DataSize => 27;

        internal BootloaderInfoParserRev0() { }

        protected override void parseData(byte[] data)
        {
            int pos = 0;

            Info.Revision = data[pos];
            pos++;

            Info.Version = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;

            // The flashing time is taken to occupy 18 bytes, and pos advances by that fixed
            // amount.
            Info.FlashingTime = FlashingDateTime.FromByteArray(data, pos);
            pos += 18;

            // BitConverter reads the baud rate in the machine's byte order, and Data() writes it
            // with GetBytes in the same order.
            Info.Baudrate = BitConverter.ToUInt32(data, pos);
        }

        /// <summary>
        /// Converts the BootloaderInfo to binary.
        /// </summary>
        public override byte[] Data()
        {
            var pos = 0;
            var data = new byte[DataSize];
            // Each SetDataEx result is used as the next write position, so fields land in the same
            // order parseData reads them. The buffer is DataSize bytes long and starts zeroed.
            pos = data.SetDataEx(pos, Info.Revision);
            pos = data.SetDataEx(pos, Info.Version.toByteArray4());
            pos = data.SetDataEx(pos, Info.FlashingTime.toByteArray());
            pos = data.SetDataEx(pos, BitConverter.GetBytes(Info.Baudrate));
            return data;
        }
    }

    /// <summary>
    /// Набор данных размещаемых в области описания загрузчика (bootloader)
    /// </summary>
    public class BootloaderInfoParserRev1 : BootloaderInfoParser
    {
        public override byte Revision => 1;
        /// <summary>
        /// This layout adds a reserved byte and a 16-bit device type to the revision 0 layout: 27 +
        /// 1 + 2 = 30 bytes, with the device type at offset 28.
        /// </summary>
        public override int DataSize => 30;

        internal BootloaderInfoParserRev1() { }

        protected override void parseData(byte[] data)
        {
            int pos = 0;

            Info.Revision = data[pos];
            pos++;

            Info.Version = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;

            Info.FlashingTime = FlashingDateTime.FromByteArray(data, pos);
            pos += 18;

            Info.Baudrate = BitConverter.ToUInt32(data, pos);
            pos += 4;

            Info.Reserved = data[pos];
            pos++;

            // The 16-bit value is cast to DEVICE_TYPE as it is. A code that is not a defined
            // member is kept as a raw number rather than rejected.
            Info.DeviceType = (DEVICE_TYPE) BitConverter.ToUInt16(data, pos);
        }

        /// <summary>
        /// Converts the BootloaderInfo to binary.
        /// </summary>
        public override byte[] Data()
        {
            var pos = 0;
            var data = new byte[DataSize];
            pos = data.SetDataEx(pos, Info.Revision);
            pos = data.SetDataEx(pos, Info.Version.toByteArray4());
            pos = data.SetDataEx(pos, Info.FlashingTime.toByteArray());
            pos = data.SetDataEx(pos, BitConverter.GetBytes(Info.Baudrate));
            pos = data.SetDataEx(pos, Info.Reserved);
            // The enum is narrowed to ushort so that exactly two bytes are written, matching the
            // two read in parseData.
            pos = data.SetDataEx(pos, BitConverter.GetBytes( (ushort) Info.DeviceType) );
            return data;
        }
    }

    public static class BootloaderInfoFactory
    {
        /// <summary>
        /// FromData rejects revisions above this value. Raising it without adding a case to
        /// ParserForRevision makes FromData return null for the new revision.
        /// </summary>
        public const byte MaxSupportedRevision = 1;

        /// <summary>
        /// Device types not defined in DEVICE_TYPE are rejected before the address lookup; the rest
        /// go to the address overload.
        /// </summary>
        public static BootloaderInfoParser ParseOriginalFile(IntelHexParser parser, DEVICE_TYPE t)
        {
            if (DeviceTypeRoutine.IsDefined(t) == false)
            {
                throw new ArgumentException("Unknown DeviceType");
            }

            uint address = DeviceAddresRoutine.BootloaderDescriptionAddress(t);

            return ParseOriginalFile(parser, address);
        }

        /// <summary>
        /// Only the single-CAN and double-CAN description addresses can be chosen here. The type-M
        /// address is reached only through the DEVICE_TYPE overload.
        /// </summary>
        public static BootloaderInfoParser ParseOriginalFile(IntelHexParser parser, bool is2CANDevice)
        {
            uint address = DeviceAddresRoutine.BootloaderDescriptionAddress(is2CANDevice);

            return ParseOriginalFile(parser, address);
        }

        /// <summary>
        /// The block is read in two passes: one byte at address to learn the revision, then
        /// DataSize bytes from the same address, so the revision byte is also index 0 of the parsed
        /// block. Every failure throws ArgumentException. An unknown revision throws from
        /// ParserForRevision before DescriptionAddress is set.
        /// </summary>
        public static BootloaderInfoParser ParseOriginalFile(IntelHexParser parser, uint address)
        {
            if (parser.Valid == false || parser.IsEncriptedFirmware)
            {
                throw new ArgumentException("Input file is not valid HEX file (or encrypted)");
            }

            var bin = IntelHexBinaries.FromIntelHexParser(parser);
            if (bin == null)
            {
                throw new ArgumentException("Can't convert HEX to binaries");
            }
                      
            if ( !bin.GetBinarySlice((uint)address, 1, out var introductionFieldData) )
            {
                throw new ArgumentException("Can't get structure revision data");
            }
            
            BootloaderInfoParser p = BootloaderInfoFactory.ParserForRevision(introductionFieldData[0]); 
            p.DescriptionAddress = (uint)address;

            if (!bin.GetBinarySlice((uint) address, p.DataSize, out var structureData) )
            {
                throw new ArgumentException("Can't get description structure data");
            }

            p.ParseData(structureData);

            return p;
        }

        /// <summary>
        /// This does the same parse as ParseOriginalFile on bytes already extracted, but the length
        /// must equal the revision's DataSize exactly. Every exception thrown inside the try is
        /// swallowed and reported as null. Example: a 27-byte array whose first byte is 1 fails the
        /// length check (27 instead of 30) and returns null.
        /// </summary>
        public static BootloaderInfo FromData(byte[] data)
        {
            try {

                if ((data == null) || (data.Length == 0))
                {
                    throw new ArgumentException("Can't get structure revision data");
                }

                var revision = data[0];
                if (revision > BootloaderInfoFactory.MaxSupportedRevision)
                {
                    throw new ArgumentException($"Invalid structure revision: {revision.ToString()}");
                }

                BootloaderInfoParser p = BootloaderInfoFactory.ParserForRevision(revision);

                if (data.Length != p.DataSize)
                {
                    throw new ArgumentException($"Invalid structure data size ({data.Length.ToString()} instead of {p.DataSize.ToString()})");
                }

                p.ParseData(data);

                return p.Info;
            }
            catch
            {
                
            }

            return null;
        }

        /// <summary>
        /// This is the one place that maps a revision byte to its parser; each new layout needs a
        /// case here.
        /// </summary>
        private static BootloaderInfoParser ParserForRevision(byte revision)
        {
            switch (revision)
            {
                case 0: return new BootloaderInfoParserRev0();
                case 1: return new BootloaderInfoParserRev1();
                default: throw new ArgumentException($"Parser not implemented for revision: {revision.ToString()}");
            }
        }
    }


    /// <summary>
    /// The record is four bytes, one each, in this order: algorithm id, device family, car family
    /// and descriptor id.
    /// </summary>
    public sealed class DescriptorInfo
    {
        public const int DATA_SIZE = 4;

        public KEY_HACK_TYPE AlgorithmId { get; private set; }
        public DEVICE_FAMILY_TYPE DeviceType { get; private set; }
        public CAR_FAMILY_TYPE CarType { get; private set; }
        public byte DescriptorId { get; private set; }

        /// <summary>
        /// The raw byte is shown in hex, followed by the enum member's name. For a byte that is not
        /// a defined member, Enum.GetName returns null and the fixed fallback label is used
        /// instead. CarTypeString and DeviceTypeString follow the same rule.
        /// </summary>
        public string AlgorithmIdString
        {
            get
            {
                var name = Enum.GetName(typeof(KEY_HACK_TYPE), AlgorithmId);
                var aName = String.IsNullOrEmpty(name) ? "Не определен" : name;
                return $"0x{HexLib.BinUtils.toHexString((byte)AlgorithmId)} ({aName})";
            }
        }

        public string DeviceTypeString
        {
            get
            {
                var name = Enum.GetName(typeof(DEVICE_FAMILY_TYPE), DeviceType);
                var dName = String.IsNullOrEmpty(name) ? "Не определен" : name;
                return $"0x{HexLib.BinUtils.toHexString((byte)DeviceType)} ({dName})";
            }
        }

        public string CarTypeString
        {
            get
            {
                var name = Enum.GetName(typeof(CAR_FAMILY_TYPE), CarType);
                var cName = String.IsNullOrEmpty(name) ? "Не определен" : name;
                return $"0x{HexLib.BinUtils.toHexString((byte)CarType)} ({cName})";
            }
        }

        public string DescriptorIdString
        {
            get
            {
                return $"0x" + HexLib.BinUtils.toHexString(DescriptorId);
            }
        }

        /// <summary>
        /// The bytes are cast to the enums without validation, so undefined values are kept and
        /// shown with the fallback label.
        /// </summary>
        private DescriptorInfo(byte algoId, byte deviceType, byte carType, byte descriptorId)
        {
            AlgorithmId = (KEY_HACK_TYPE)algoId;
            DeviceType = (DEVICE_FAMILY_TYPE)deviceType;
            CarType = (CAR_FAMILY_TYPE)carType;
            DescriptorId = descriptorId;
        }

        /// <summary>
        /// The array needs at least pos + 4 bytes; a shorter one throws IndexOutOfRangeException.
        /// </summary>
        public static DescriptorInfo FromByteArray(Byte[] data, int pos)
        {
            return new DescriptorInfo(
                    data[pos], // AlgorithmId
                    data[pos + 1], // DeviceType
                    data[pos + 2], // CarType
                    data[pos + 3]  // DescriptorId
                );
        }

        public static DescriptorInfo FromByteArray(Byte[] data)
        {
            return FromByteArray(data, 0);
        }

        /// <summary>
        /// Fields are written in the order FromByteArray reads them, so
        /// FromByteArray(x.toByteArray()) gives back the same four values.
        /// </summary>
        public byte[] toByteArray()
        {
            return new byte[DATA_SIZE] { (byte)AlgorithmId, (byte)DeviceType, (byte)CarType, DescriptorId };
        }
        
    }
}
