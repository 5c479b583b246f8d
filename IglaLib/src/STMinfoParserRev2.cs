/*
 * Decodes the 50-byte revision 2 firmware description into Info. It reads the fields in sequence
 * with a running offset c that starts after the first four bytes, which are not read here.
 */
using Author;
using System;

namespace IglaLib
{
    public class STMinfoParserRev2 : STMInfoParser
    {
        public override byte Revision => 2;

        public override int DataSize => 50;

        internal STMinfoParserRev2() { }

        protected override void parseData(byte[] data)
        {
            // Offsets: revision 4, memory size 5, version 7, flasher minimum 11, NRF minimum 15,
            // settings pages 19 and 23, device type 27, flags 28, descriptor info 32, and name 36
            // to 49. 36 + 14 = 50 = DataSize.
            int c = 4;
            Info.Revision = data[c];
            ++c;
            Info.MemorySize = BitConverter.ToUInt16(data, c);
            c += 2;
            Info.Version = STMFirmwareDateVersion.FromHexData(data, c);
            c += 4;
            Info.FlasherMinVersion = NumericVersion.FromHexData(data, c, 4);
            c += 4;
            Info.NRFMinVersion = NumericVersion.FromHexData(data, c, 4);
            c += 4;
            Info.PrimarySettingsPageAddress = BitConverter.ToUInt32(data, c);
            c += 4;
            Info.SecondarySettingsPageAddress = BitConverter.ToUInt32(data, c);
            c += 4;
            Info.DeviceType = (GlobalConf.DEVICE_TYPE)data[c];
            ++c;
            Info.Flags = STMFirmwareFlags.FromHexData(data, c);
            c += 4;
            Info.DescriptorInfo = DescriptorInfo.FromByteArray(data, c);
            c += 4;
            Info.DescriptorName = ZeroTerminatedStringInfo.FromByteArray(data, c, 14);
            // Revision 2 has no version string field, so consumers of Info must handle a null
            // VersionString.
            Info.VersionString = null;
        }
    }
}
