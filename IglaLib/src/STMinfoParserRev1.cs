/*
 * Decodes revision 1 of the STM description structure: the revision 0 layout plus a device-type
 * byte at offset 27 and four flag bytes at 28, 32 bytes in all.
 */
using System;
using Author.GlobalConf;

namespace IglaLib
{
    public class STMinfoParserRev1 : STMInfoParser
    {
        public override byte Revision => 1;
        public override int DataSize => 32;

        internal STMinfoParserRev1()
        {
        }

        protected override void parseData(byte[] data)
        {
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
            pos += 4;
            this.Info.DeviceType = (DEVICE_TYPE)data[pos];
            pos += 1;
            // Flags that fail to read come back as default flags, not null.
            this.Info.Flags = STMFirmwareFlags.FromHexData(data, pos);

            // Revision 1 has no version string or descriptor, so these stay null.
            this.Info.VersionString = null;
            this.Info.DescriptorInfo = null;
            this.Info.DescriptorName = null;
        }
    }
}
