/*
 * Parsers for revisions 5 and 6 of the nRF description structure. Each reads the public section
 * field by field, at fixed widths, into Info, and writes it back in the same order. The two
 * layouts differ only in the date-version field: revision 5 uses the short form and revision 6 the
 * full form, which is why their public sections are 125 and 126 bytes. The private section holds
 * only the secret code.
 */
using System;
using System.Text;
using Author.GlobalConf;
using HexLib;

namespace IglaLib
{
    public class NRFinfoParserRev5 : NRFInfoParser
    {
        public override byte Revision
        {
            get
            {
                return 5;
            }
        }
        public override int PublicSectionSize
        {
            get
            {
                return 125;
            }
        }
        public override int PrivateSectionSize
        {
            get
            {
                return 17;
            }
        }
        internal NRFinfoParserRev5()
        {
        }
        /// <summary>
        /// Offsets follow from the fixed steps: revision at 0, name 1, open code 18, version 35,
        /// flashing time 39, minimum PC version 57, device type 61, flags 62, manufactory info 66,
        /// bonding 83, tag and phone counts 84 and 85, and the date version at 86. That leaves 39
        /// bytes of the 125 for the date, SDK and softdevice fields.
        /// </summary>
        protected override void ParsePublicSection(byte[] data)
        {
            int pos = 0;
            Info.Revision = data[pos];
            pos += 1;
            // StringInfo.FromByteArray takes only a start index. The 17-byte step after each
            // string is fixed here, so changing a string width means changing every later offset.
            Info.Name = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.OpenCode = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.Version = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.FlashingTime = FlashingDateTime.FromByteArray(data, pos);
            pos += 18;
            Info.MinPCVersion = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.DeviceType = (DEVICE_TYPE)data[pos];
            pos += 1;
            // BitConverter reads the flags in host byte order, and PublicData writes them back the
            // same way.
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
            // The position advances by the parsed object's DataSize rather than by a literal, so
            // the date's length decides where SdkVersion starts.
            Info.DateVersion = NRFDateVersion.FromByteArray(data, pos, NRFDateVersion.DateLen.ShortDate);
            pos += Info.DateVersion.DataSize;
            Info.SdkVersion = StringInfo.FromByteArray(data, pos);
            pos += 17;
            // This is the last field, so the position is not advanced.
            Info.SoftdeviceVersion = StringInfo.FromByteArray(data, pos);
        }
        protected override void ParsePrivateSection(byte[] data)
        {
            // The private section is read only for the secret code at offset 0.
            Info.SecretCode = StringInfo.FromByteArray(data, 0);
        }
        /// <summary>
        /// Writes into a zeroed array of PublicSectionSize bytes. SetDataEx returns the next write
        /// position. The write order must match ParsePublicSection so that parsing and then writing
        /// puts each field back at the same offset.
        /// </summary>
        public override byte[] PublicData()
        {
            int pos = 0;
            byte[] ret = new byte[PublicSectionSize]; // 125
            pos = ret.SetDataEx(pos, Info.Revision);
            pos = ret.SetDataEx(pos, Info.Name.toByteArray());
            pos = ret.SetDataEx(pos, Info.OpenCode.toByteArray());
            pos = ret.SetDataEx(pos, Info.Version.toByteArray4());
            pos = ret.SetDataEx(pos, Info.FlashingTime.toByteArray());
            pos = ret.SetDataEx(pos, Info.MinPCVersion.toByteArray4());
            pos = ret.SetDataEx(pos, (byte)Info.DeviceType);
            pos = ret.SetDataEx(pos, BitConverter.GetBytes(Info.Flags));
            pos = ret.SetDataEx(pos, Info.ManufactoryInfo.toByteArray());
            pos = ret.SetDataEx(pos, Info.TagsBondingOnStart.RawValue);
            pos = ret.SetDataEx(pos, Info.MaxTagsCount);
            pos = ret.SetDataEx(pos, Info.MaxPhonesCount);
            pos = ret.SetDataEx(pos, Info.DateVersion.toByteArray());
            pos = ret.SetDataEx(pos, Info.SdkVersion.toByteArray());
            pos = ret.SetDataEx(pos, Info.SoftdeviceVersion.toByteArray());
            return ret;
        }
        public override byte[] PrivateData()
        {
            // The length of the result is whatever toByteArray produces. It is not checked against
            // PrivateSectionSize.
            return Info.SecretCode.toByteArray();
        }
    }

    /// <summary>
    /// Same layout as revision 5, except that the date version is read in full form, making the
    /// public section one byte longer.
    /// </summary>
    public class NRFinfoParserRev6 : NRFInfoParser
    {
        public override byte Revision
        {
            get
            {
                return 6;
            }
        }
        public override int PublicSectionSize
        {
            get
            {
                return 126;
            }
        }
        public override int PrivateSectionSize
        {
            get
            {
                return 17;
            }
        }
        internal NRFinfoParserRev6()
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
            pos += 18;
            Info.MinPCVersion = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            Info.DeviceType = (DEVICE_TYPE)data[pos];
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
            // FullDate is the only difference from revision 5. Every field after it shifts by the
            // date's DataSize.
            Info.DateVersion = NRFDateVersion.FromByteArray(data, pos, NRFDateVersion.DateLen.FullDate);
            pos += Info.DateVersion.DataSize;
            Info.SdkVersion = StringInfo.FromByteArray(data, pos);
            pos += 17;
            Info.SoftdeviceVersion = StringInfo.FromByteArray(data, pos);
        }
        protected override void ParsePrivateSection(byte[] data)
        {
            Info.SecretCode = StringInfo.FromByteArray(data, 0);
        }
        public override byte[] PublicData()
        {
            int pos = 0;
            // Bytes that no field writes stay zero.
            byte[] ret = new byte[PublicSectionSize];     // 126
            pos = ret.SetDataEx(pos, Info.Revision);
            pos = ret.SetDataEx(pos, Info.Name.toByteArray());
            pos = ret.SetDataEx(pos, Info.OpenCode.toByteArray());
            pos = ret.SetDataEx(pos, Info.Version.toByteArray4());
            pos = ret.SetDataEx(pos, Info.FlashingTime.toByteArray());
            pos = ret.SetDataEx(pos, Info.MinPCVersion.toByteArray4());
            pos = ret.SetDataEx(pos, (byte)Info.DeviceType);
            pos = ret.SetDataEx(pos, BitConverter.GetBytes(Info.Flags));
            pos = ret.SetDataEx(pos, Info.ManufactoryInfo.toByteArray());
            pos = ret.SetDataEx(pos, Info.TagsBondingOnStart.RawValue);
            pos = ret.SetDataEx(pos, Info.MaxTagsCount);
            pos = ret.SetDataEx(pos, Info.MaxPhonesCount);
            pos = ret.SetDataEx(pos, Info.DateVersion.toByteArray());
            pos = ret.SetDataEx(pos, Info.SdkVersion.toByteArray());
            pos = ret.SetDataEx(pos, Info.SoftdeviceVersion.toByteArray());
            return ret;
        }
        public override byte[] PrivateData()
        {
            return Info.SecretCode.toByteArray();
        }
    }



}
