/*
 * Reads and writes a firmware info block, converting between raw section bytes and an
 * NRFFirmwareInfo object, with one parser class per layout revision from 0 to 4. A caller passes
 * the public section and an optional private section to NRFInfoParser.ParseData. ParseData resets
 * Info and runs the revision's ParsePublicSection, then ParsePrivateSection; both read fixed-width
 * fields at running offsets. PublicData and PrivateData write the same fields back in the same
 * order. From revision 1 on, each revision keeps the previous public layout and appends fields,
 * and the secret code moves from the public section into a 17-byte private section.
 */
using HexLib;
using System;
using System.Linq;
using System.Text;

namespace IglaLib
{
    /// <summary>
    /// Holds the bonding mode as its raw byte, so a value outside the enum, say 3, is kept as read
    /// and written back unchanged; for such a value all three Is properties are false.
    /// </summary>
    public class BondingOnStart
    {

        public enum TYPE
        {
            DISABLED = 0,
            MANUAL = 1,
            OOB = 2
        }

        public byte RawValue { get; private set; }

        /// <summary>
        /// Each check compares the raw byte with one enum value, so at most one of them is true.
        /// </summary>
        public bool IsDisabled { get => RawValue == (byte)TYPE.DISABLED; }

        public bool IsManul { get => RawValue == (byte)TYPE.MANUAL; }

        public bool IsOOB { get => RawValue == (byte)TYPE.OOB; }

        public BondingOnStart(byte rawValue)
        {
            RawValue = rawValue;
        }

        public BondingOnStart(TYPE bondingType)
        {
            RawValue = (byte)bondingType;
        }

        /// <summary>
        /// Revisions 0 to 2 have no bonding byte and get this DISABLED default.
        /// </summary>
        public BondingOnStart()
            : this(TYPE.DISABLED)
        { }

    }

    /// <summary>
    /// Wraps a date-like version string. Instances come only from FromString or FromByteArray, so
    /// Text length always equals the DateLen that was requested.
    /// </summary>
    public class NRFDateVersion
    {
        public enum DateLen
        {
            /// <summary>
            /// The enum values are character counts, used both as the required text length and as
            /// the number of bytes read.
            /// </summary>
            ShortDate = 5,
            FullDate = 6
        }

        /// <summary>
        /// This equals the byte count of toByteArray because ASCII encodes each character as one
        /// byte.
        /// </summary>
        public int DataSize { get => Text.Length; }

        public string Text { get; private set; }

        private NRFDateVersion(string text)
        {
            Text = text;
        }

        public static NRFDateVersion FromString(string text, DateLen dateLen)
        {
            try
            {
                // A length mismatch, or a null text whose Length throws, falls into the catch and
                // yields null, so callers must check the result for null.
                if (text.Length != (int)dateLen)
                {
                    throw new ArgumentException(string.Format($"Text length must be equals to {((int)dateLen).ToString()}"));
                }
                return new NRFDateVersion(text);
            }
            catch
            {
                return null;
            }
        }

        public static NRFDateVersion FromByteArray(byte[] data, int pos, DateLen dateLen)
        {
            // Exactly dateLen bytes are decoded, so the length check in FromString passes; an
            // array too short for pos + dateLen throws here, outside the try.
            string s = Encoding.ASCII.GetString(data, pos, (int)dateLen);
            return FromString(s, dateLen);
        }

        public static NRFDateVersion FromByteArray(byte[] data, DateLen dateLen)
        {
            return NRFDateVersion.FromByteArray(data, 0, dateLen);
        }

        public byte[] toByteArray()
        {
            return Encoding.ASCII.GetBytes(Text);
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public static class NRFFirmwareFeatures
    {
        /// <summary>
        /// Gives true for 2.1 and later 2.x, 3.1 and later 3.x, and any major version 4 or higher;
        /// for example 1.9, 2.0 and 3.0 give false, while 3.2 and 4.0 give true.
        /// </summary>
        public static bool isManufactoryInfoSupported(NumericVersion version)
        {
            if (version.MajorVersion == 2)
            {
                if (version.MinorVersion >= 1)
                {
                    return true;
                }
            }
            else if (version.MajorVersion == 3)
            {
                if (version.MinorVersion >= 1)
                {
                    return true;
                }
            }
            else if (version.MajorVersion >= 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns revision bytes into a date and returns the default DateTime (year 1) when the text
        /// is empty, whitespace-only or unparsable; a null array throws from GetString.
        /// </summary>
        public static DateTime GetDateFromSoftwareRevision(byte[] revision)
        {
            DateTime result = new DateTime();
            string dateString = Encoding.UTF8.GetString(revision);

            // Some old versions of firmware had date format YY/MM/DD which can be interpretted as DD/MM/YY.
            // Fortuantely nobody could manage to produce the newer firmware just after the decade comma,
            // so `if` below is not needed since 2030 :)
            if (dateString.Length == 5)
            {
                // The prefix is added before the non-digit characters are stripped below, so it
                // counts toward the six digits that "yyMMdd" expects.
                dateString = dateString.Insert(0, "1");
            }

            if (!string.IsNullOrWhiteSpace(dateString))
            {
                // Only digits are kept, so "21.10.05" becomes "211005" and is read as yy=21,
                // MM=10, dd=05; any digit count other than six fails the exact parse.
                dateString = new string(dateString.Where(c => char.IsDigit(c)).ToArray());

                //YY/MM/DD --> 21/09/21
                bool parsed = DateTime.TryParseExact(dateString, "yyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
                if (!parsed)
                {
                    // TryParseExact already leaves the default value on failure; the reset just
                    // makes that outcome explicit.
                    result = new DateTime();
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Holds the field values decoded from one info block. The constructor is internal, so
    /// instances come from NRFInfoParser.ParseData. Fields that a revision lacks are set to null,
    /// zero or the default bonding mode.
    /// </summary>
    public class NRFFirmwareInfo
    {
        public byte Revision { get; protected internal set; }
        public StringInfo Name { get; set; }
        public StringInfo OpenCode { get; set; }
        public NumericVersion Version { get; protected internal set; }
        public FlashingDateTime FlashingTime { get; set; }
        public NumericVersion MinPCVersion { get; protected internal set; }
        public Author.GlobalConf.DEVICE_TYPE DeviceType { get; set; }
        public UInt32 Flags { get; set; }
        public StringInfo ManufactoryInfo { get; set; }
        public BondingOnStart TagsBondingOnStart { get; set; }
        public byte MaxTagsCount { get; set; }
        public byte MaxPhonesCount { get; set; }
        public NRFDateVersion DateVersion { get; set; }
        public StringInfo SdkVersion { get; set; }
        public StringInfo SoftdeviceVersion { get; set; }
        /// <summary>
        /// Revision 0 reads this from its public section; later revisions read it from the private
        /// section and leave it null if no private section was given.
        /// </summary>
        public StringInfo SecretCode { get; set; }

        internal NRFFirmwareInfo()
        {
        }
    }


    /// <summary>
    /// Subclasses fix the revision byte and section sizes and supply the byte layout, while this
    /// base class owns the shared state. Info is replaced on each ParseData call, so an object read
    /// from Info earlier keeps the old values.
    /// </summary>
    public abstract class NRFInfoParser
    {
        public abstract byte Revision { get; }
        public abstract int PublicSectionSize { get; }
        public abstract int PrivateSectionSize { get; }

        /// <summary>
        /// These addresses and flags are only stored for callers; none of the parsing in this file
        /// reads them.
        /// </summary>
        public UInt32 PublicSectionAddress { get; private set; }
        public UInt32 PrivateSectionAddress { get; private set; }
        public bool BootloaderIncluded { get; private set; }
        public bool BootloaderStyleStruct { get; private set; }

        public NRFFirmwareInfo Info { get; set; }

        protected abstract void ParsePublicSection(byte[] publicSection);
        protected abstract void ParsePrivateSection(byte[] privateSection);

        /// <summary>
        /// Call this before PublicData or PrivateData, which read from Info.
        /// </summary>
        public void ParseData(byte[] publicSection, byte[] privateSection, UInt32 publicSectionAddress, UInt32 privateSectionAddress,
            bool bootloaderStyleStruct, bool bootloaderIncluded)
        {
            PublicSectionAddress = publicSectionAddress;
            PrivateSectionAddress = privateSectionAddress;
            BootloaderStyleStruct = bootloaderStyleStruct;
            BootloaderIncluded = bootloaderIncluded;

            // A fresh object is made on each call so that no field from an earlier parse carries
            // over; the Parse methods write into it and expect it to be non-null.
            Info = new NRFFirmwareInfo();

            ParsePublicSection(publicSection);
            // A null private section is skipped, which leaves SecretCode null for revisions 1 to
            // 4.
            if (privateSection != null)
                ParsePrivateSection(privateSection);
        }

        public abstract byte[] PublicData();
        public abstract byte[] PrivateData();
    }


    /// <summary>
    /// The revision 0 layout is a revision byte, three 17-byte strings (name, open code, secret
    /// code), a 4-byte version, an 18-byte flashing time and a 4-byte minimum PC version: 1 + 51 +
    /// 4 + 18 + 4 = 78 bytes, with no private section.
    /// </summary>
    public class NRFinfoParserRev0 : NRFInfoParser
    {
        public override byte Revision { get { return 0x00; } }
        public override int PublicSectionSize { get { return 78; } }
        public override int PrivateSectionSize { get { return 0; } }

        internal NRFinfoParserRev0()
        {
        }

        protected override void ParsePublicSection(byte[] data)
        {
            // Offsets advance by fixed field widths rather than by what each reader consumes, so
            // every StringInfo field is taken to occupy 17 bytes.
            int pos = 0;
            Info.Revision = data[pos];
            pos += 1;
            Info.Name = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.OpenCode = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.SecretCode = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.Version = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            // FlashingTime becomes null if these 18 bytes do not parse.
            Info.FlashingTime = FlashingDateTime.FromByteArray(data, pos);
            pos += FlashingDateTime.DataSize;
            Info.MinPCVersion = NumericVersion.FromHexData(data, pos, 4);

            // Revision 0 has no device-type byte, so it is taken as TAG, and the fields added by
            // later revisions get empty defaults.
            Info.DeviceType = Author.GlobalConf.DEVICE_TYPE.TAG;
            Info.Flags = 0;
            Info.ManufactoryInfo = null;
            Info.TagsBondingOnStart = new BondingOnStart();
            Info.MaxTagsCount = 0;
            Info.MaxPhonesCount = 0;
            Info.DateVersion = null;
            Info.SdkVersion = null;
            Info.SoftdeviceVersion = null;
        }

        protected override void ParsePrivateSection(byte[] data)
        {
        }

        public override byte[] PublicData()
        {
            int pos = 0;
            byte[] data = new byte[PublicSectionSize];
            // Each call returns the offset after what it wrote, which feeds the next call, so the
            // write order must mirror ParsePublicSection.
            pos = Extensions.SetDataEx(data, pos, Info.Revision);
            pos = Extensions.SetDataEx(data, pos, Info.Name.toByteArray());
            // The nullable variant gets an explicit width, 17 or DataSize, the same widths that
            // the parser skips.
            pos = Extensions.SetDataExNullable(data, pos, Info.OpenCode.toByteArray(), 17);
            pos = Extensions.SetDataExNullable(data, pos, Info.SecretCode.toByteArray(), 17);
            pos = Extensions.SetDataEx(data, pos, Info.Version.toByteArray4());
            pos = Extensions.SetDataExNullable(data, pos, Info.FlashingTime.toByteArray(), FlashingDateTime.DataSize);
            pos = Extensions.SetDataEx(data, pos, Info.MinPCVersion.toByteArray4());

            return data;
        }

        /// <summary>
        /// Revision 0 has no private section, which matches PrivateSectionSize 0.
        /// </summary>
        public override byte[] PrivateData()
        {
            return new byte[0];
        }

    }


    /// <summary>
    /// Revision 1 drops the secret code from the public section and appends device type (1 byte)
    /// and flags (4 bytes): 1 + 17 + 17 + 4 + 18 + 4 + 1 + 4 = 66. The secret code is kept in a
    /// 17-byte private section.
    /// </summary>
    public class NRFinfoParserRev1 : NRFInfoParser
    {
        public override byte Revision { get { return 0x01; } }
        public override int PublicSectionSize { get { return 66; } }
        public override int PrivateSectionSize { get { return 17; } }

        internal NRFinfoParserRev1()
        {
        }

        protected override void ParsePublicSection(byte[] data)
        {
            int pos = 0;
            Info.Revision = data[pos];
            pos += 1;
            Info.Name = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.OpenCode = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.Version = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.FlashingTime = FlashingDateTime.FromByteArray(data, pos);
            pos += FlashingDateTime.DataSize;
            Info.MinPCVersion = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            // The raw byte is cast straight to the enum, so a value with no named member passes
            // through as is.
            Info.DeviceType = (Author.GlobalConf.DEVICE_TYPE)data[pos];
            pos += 1;
            // The four flag bytes use the host's byte order, the same order that
            // BitConverter.GetBytes writes back in PublicData.
            Info.Flags = BitConverter.ToUInt32(data, pos);

            Info.ManufactoryInfo = null;
            Info.TagsBondingOnStart = new BondingOnStart();
            Info.MaxTagsCount = 0;
            Info.MaxPhonesCount = 0;
            Info.DateVersion = null;
            Info.SdkVersion = null;
            Info.SoftdeviceVersion = null;
        }

        protected override void ParsePrivateSection(byte[] data)
        {
            // The private section holds only the secret code, starting at offset 0.
            Info.SecretCode = StringInfo.FromByteArray(data, 0);
        }

        public override byte[] PublicData()
        {
            int pos = 0;
            byte[] data = new byte[PublicSectionSize];
            pos = Extensions.SetDataEx(data, pos, Info.Revision);
            pos = Extensions.SetDataEx(data, pos, Info.Name.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.OpenCode.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.Version.toByteArray4());
            pos = Extensions.SetDataEx(data, pos, Info.FlashingTime.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.MinPCVersion.toByteArray4());
            pos = Extensions.SetDataEx(data, pos, (byte)Info.DeviceType);
            pos = Extensions.SetDataEx(data, pos, BitConverter.GetBytes(Info.Flags));

            return data;
        }

        public override byte[] PrivateData()
        {
            // The secret code is the whole private section; this requires SecretCode to have been
            // set, for example by a parse that included a private section.
            return Info.SecretCode.toByteArray();
        }

    }

    /// <summary>
    /// Revision 2 appends a 17-byte manufactory info string to the revision 1 layout: 66 + 17 = 83
    /// bytes.
    /// </summary>
    public class NRFinfoParserRev2 : NRFInfoParser
    {
        public override byte Revision { get { return 0x02; } }
        public override int PublicSectionSize { get { return 83; } }
        public override int PrivateSectionSize { get { return 17; } }

        internal NRFinfoParserRev2()
        {
        }

        protected override void ParsePublicSection(byte[] data)
        {
            int pos = 0;
            Info.Revision = data[pos];
            pos += 1;
            Info.Name = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.OpenCode = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.Version = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.FlashingTime = FlashingDateTime.FromByteArray(data, pos);
            pos += FlashingDateTime.DataSize;
            Info.MinPCVersion = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.DeviceType = (Author.GlobalConf.DEVICE_TYPE)data[pos];
            pos += 1;
            Info.Flags = BitConverter.ToUInt32(data, pos);
            pos += 4;
            // This string starts at offset 66, directly after the flags.
            Info.ManufactoryInfo = StringInfo.FromByteArray(data, pos);

            Info.TagsBondingOnStart = new BondingOnStart();
            Info.MaxTagsCount = 0;
            Info.MaxPhonesCount = 0;
            Info.DateVersion = null;
            Info.SdkVersion = null;
            Info.SoftdeviceVersion = null;
        }

        protected override void ParsePrivateSection(byte[] data)
        {
            Info.SecretCode = StringInfo.FromByteArray(data, 0);
        }

        public override byte[] PublicData()
        {
            int pos = 0;
            byte[] data = new byte[PublicSectionSize];
            pos = Extensions.SetDataEx(data, pos, Info.Revision);
            pos = Extensions.SetDataEx(data, pos, Info.Name.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.OpenCode.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.Version.toByteArray4());
            pos = Extensions.SetDataEx(data, pos, Info.FlashingTime.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.MinPCVersion.toByteArray4());
            pos = Extensions.SetDataEx(data, pos, (byte)Info.DeviceType);
            pos = Extensions.SetDataEx(data, pos, BitConverter.GetBytes(Info.Flags));
            pos = Extensions.SetDataEx(data, pos, Info.ManufactoryInfo.toByteArray());

            return data;
        }

        public override byte[] PrivateData()
        {
            return Info.SecretCode.toByteArray();
        }

    }

    /// <summary>
    /// Revision 3 appends the bonding mode, the maximum tag count and the maximum phone count, one
    /// byte each: 83 + 3 = 86 bytes.
    /// </summary>
    public class NRFinfoParserRev3 : NRFInfoParser
    {
        public override byte Revision { get { return 0x03; } }
        public override int PublicSectionSize { get { return 86; } }
        public override int PrivateSectionSize { get { return 17; } }

        internal NRFinfoParserRev3()
        {
        }

        protected override void ParsePublicSection(byte[] data)
        {
            int pos = 0;
            Info.Revision = data[pos];
            pos += 1;
            Info.Name = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.OpenCode = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.Version = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.FlashingTime = FlashingDateTime.FromByteArray(data, pos);
            pos += FlashingDateTime.DataSize;
            Info.MinPCVersion = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.DeviceType = (Author.GlobalConf.DEVICE_TYPE)data[pos];
            pos += 1;
            Info.Flags = BitConverter.ToUInt32(data, pos);
            pos += 4;
            Info.ManufactoryInfo = StringInfo.FromByteArray(data, pos);
            pos += 17;
            // The bonding byte is stored raw, whatever its value, and written back unchanged by
            // PublicData.
            Info.TagsBondingOnStart = new BondingOnStart(data[pos]);
            pos += 1;
            Info.MaxTagsCount = data[pos];
            pos += 1;
            Info.MaxPhonesCount = data[pos];
            Info.DateVersion = null;
            Info.SdkVersion = null;
            Info.SoftdeviceVersion = null;
        }

        protected override void ParsePrivateSection(byte[] data)
        {
            Info.SecretCode = StringInfo.FromByteArray(data, 0);
        }

        public override byte[] PublicData()
        {
            int pos = 0;
            byte[] data = new byte[PublicSectionSize];
            pos = Extensions.SetDataEx(data, pos, Info.Revision);
            pos = Extensions.SetDataEx(data, pos, Info.Name.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.OpenCode.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.Version.toByteArray4());
            pos = Extensions.SetDataEx(data, pos, Info.FlashingTime.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.MinPCVersion.toByteArray4());
            pos = Extensions.SetDataEx(data, pos, (byte)Info.DeviceType);
            pos = Extensions.SetDataEx(data, pos, BitConverter.GetBytes(Info.Flags));
            pos = Extensions.SetDataEx(data, pos, Info.ManufactoryInfo.toByteArray());
            // These three single bytes follow the manufactory info in the same order that
            // ParsePublicSection reads them.
            pos = Extensions.SetDataEx(data, pos, Info.TagsBondingOnStart.RawValue);
            pos = Extensions.SetDataEx(data, pos, Info.MaxTagsCount);
            pos = Extensions.SetDataEx(data, pos, Info.MaxPhonesCount);

            return data;
        }

        public override byte[] PrivateData()
        {
            return Info.SecretCode.toByteArray();
        }

    }

    /// <summary>
    /// Revision 4 appends a five-character ASCII date version to the revision 3 layout: 86 + 5 = 91
    /// bytes.
    /// </summary>
    public class NRFinfoParserRev4 : NRFInfoParser
    {
        public override byte Revision { get { return 0x04; } }
        public override int PublicSectionSize { get { return 91; } }
        public override int PrivateSectionSize { get { return 17; } }

        internal NRFinfoParserRev4()
        {
        }

        protected override void ParsePublicSection(byte[] data)
        {
            int pos = 0;
            Info.Revision = data[pos];
            pos += 1;
            Info.Name = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.OpenCode = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.Version = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.FlashingTime = FlashingDateTime.FromByteArray(data, pos);
            pos += FlashingDateTime.DataSize;
            Info.MinPCVersion = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.DeviceType = (Author.GlobalConf.DEVICE_TYPE)data[pos];
            pos += 1;
            Info.Flags = BitConverter.ToUInt32(data, pos);

            pos += 4;
            Info.ManufactoryInfo = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.TagsBondingOnStart = new BondingOnStart(data[pos]);

            pos += 1;
            Info.MaxTagsCount = data[pos];

            pos += 1;
            Info.MaxPhonesCount = data[pos];
            pos += 1;
            // This reads the last five bytes of the section, starting at offset 86; revision 4 is
            // the only revision that sets DateVersion.
            Info.DateVersion = NRFDateVersion.FromByteArray(data, pos, NRFDateVersion.DateLen.ShortDate);
            Info.SdkVersion = null;
            Info.SoftdeviceVersion = null;
        }

        protected override void ParsePrivateSection(byte[] data)
        {
            Info.SecretCode = StringInfo.FromByteArray(data, 0);
        }

        public override byte[] PublicData()
        {
            int pos = 0;
            byte[] data = new byte[PublicSectionSize];
            pos = Extensions.SetDataEx(data, pos, Info.Revision);
            pos = Extensions.SetDataEx(data, pos, Info.Name.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.OpenCode.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.Version.toByteArray4());
            pos = Extensions.SetDataEx(data, pos, Info.FlashingTime.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.MinPCVersion.toByteArray4());
            pos = Extensions.SetDataEx(data, pos, (byte)Info.DeviceType);
            pos = Extensions.SetDataEx(data, pos, BitConverter.GetBytes(Info.Flags));
            pos = Extensions.SetDataEx(data, pos, Info.ManufactoryInfo.toByteArray());
            pos = Extensions.SetDataEx(data, pos, Info.TagsBondingOnStart.RawValue);
            pos = Extensions.SetDataEx(data, pos, Info.MaxTagsCount);
            pos = Extensions.SetDataEx(data, pos, Info.MaxPhonesCount);
            // A DateVersion created by the parser has five characters, so it fills exactly the
            // section's last five bytes.
            pos = Extensions.SetDataEx(data, pos, Info.DateVersion.toByteArray());

            return data;
        }

        public override byte[] PrivateData()
        {
            return Info.SecretCode.toByteArray();
        }
    }
}
