/*
 * Decodes revision 0 of the STM description structure, 27 bytes: the 5-byte header followed by
 * memory size, date version, two minimum versions and two settings-page addresses.
 */
using System;
using Author.GlobalConf;

namespace IglaLib
{
    public class STMinfoParserRev0 : STMInfoParser
    {
        public override byte Revision => 0;
        public override int DataSize => 27;

        internal STMinfoParserRev0()
        {
        }

        protected override void parseData(byte[] data)
        {
            // Starts at offset 4, past the preambule. Fields sit at 4 (revision), 5 (memory size),
            // 7 (version), 11 and 15 (minimum versions), and 19 and 23 (addresses), ending at 27.
            int pos = HeaderParser.RevisionPos;

            this.Info.Revision = data[pos];
            pos++;
            this.Info.MemorySize = BitConverter.ToUInt16(data, pos);
            pos += 2;
            this.Info.Version = STMFirmwareDateVersion.FromHexData(data, pos);
            pos += 4;
            this.Info.FlasherMinVersion = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            this.Info.NRFMinVersion = NumericVersion.FromHexData(data, pos, 4);
            pos += 4;
            this.Info.PrimarySettingsPageAddress = BitConverter.ToUInt32(data, pos);
            pos += 4;
            this.Info.SecondarySettingsPageAddress = BitConverter.ToUInt32(data, pos);

            // Fields that revision 0 does not carry are set to fixed defaults.
            this.Info.DeviceType = default(DEVICE_TYPE);
            this.Info.Flags = new STMFirmwareFlags();
            this.Info.VersionString = null;
            this.Info.DescriptorInfo = null;
            this.Info.DescriptorName = null;
        }
    }
}
