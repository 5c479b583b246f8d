/*
 * Decodes the 83-byte revision 3 description. It matches revision 2 up to the device type, then
 * inserts a 32-byte version string before the flags and widens the name field to 15 bytes.
 */
using Author;
using System;

namespace IglaLib
{
    public class STMinfoParserRev3 : STMInfoParser
    {
        public override byte Revision => 3;

        public override int DataSize => 83;

        internal STMinfoParserRev3() { }

        protected override void parseData(byte[] data)
        {
            // Offsets: device type 27, version string 28 to 59, flags 60, descriptor info 64, and
            // name 68 to 82. 68 + 15 = 83 = DataSize.
            int c = 4;
            Info.Revision = data[c];
            ++c;
            // BitConverter reads multi-byte values in the host's byte order.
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
            c++;
            Info.VersionString = ZeroTerminatedStringInfo.FromByteArray(data, c, 32);
            c += 32;
            Info.Flags = STMFirmwareFlags.FromHexData(data, c);
            c += 4;
            Info.DescriptorInfo = DescriptorInfo.FromByteArray(data, c);
            c += 4;
            Info.DescriptorName = ZeroTerminatedStringInfo.FromByteArray(data, c, 15);
        }
    }
}
