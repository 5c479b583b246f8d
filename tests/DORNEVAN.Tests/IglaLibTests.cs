using Author.GlobalConf;
using HexLib;
using IglaLib;
using IglaLib.StmX;
using Xunit;

namespace DORNEVAN.Tests;

public class IglaLibTests
{
    // Settings record header: id bits 0-10, access 11-12, data type 13-15.
    private static byte[] Record(PARAM_ID_TYPE id, PARAM_DATA_TYPE type, params byte[] value) =>
        BitConverter.GetBytes((ushort)((int)id | (int)type << 13)).Concat(value).ToArray();

    private static byte[] MakeXbin(byte[] firmware)
    {
        // The trailing NUL counts in the length, but the name reads back as "IGLA-X".
        var name = "IGLA-X\0"u8.ToArray();
        var settings = Record(PARAM_ID_TYPE.PARAM_ID_PREAMB, PARAM_DATA_TYPE.PARAM_32_t, BitConverter.GetBytes(0xDEADBEEF))
            .Concat(Record(PARAM_ID_TYPE.PARAM_ID_DEV_TYPE, PARAM_DATA_TYPE.PARAM_8_t, (byte)DEVICE_TYPE.DEVICE_IGLA_X))
            .Concat(Record(PARAM_ID_TYPE.PARAM_ID_DSCR_NAME, PARAM_DATA_TYPE.PARAM_BLB_t, 0, 0, (byte)name.Length, 0))
            .Concat(Record(PARAM_ID_TYPE.PARAM_ID_TERMINATE, PARAM_DATA_TYPE.PARAM_DATA_TRIGGER_NA))
            .Concat(name).ToArray();
        // Five little-endian uint32 words (20 bytes): revision 1, device type, start address
        // 0x08005800, 0xCAFE, settings length. The settings follow.
        var metadata = new[] { 1u, (uint)DEVICE_TYPE.DEVICE_IGLA_X, 0x08005800u, 0xCAFEu, (uint)settings.Length }
            .SelectMany(BitConverter.GetBytes).Concat(settings).ToArray();
        var body = metadata.Concat(firmware).ToArray();
        // CRC-32/POSIX: poly 0x04C11DB7, init 0, not reflected, xorout 0xFFFFFFFF.
        uint crc = 0;
        foreach (var b in body)
        {
            crc ^= (uint)b << 24;
            for (var i = 0; i < 8; i++) crc = (crc & 0x80000000) != 0 ? crc << 1 ^ 0x04C11DB7 : crc << 1;
        }
        // Format 0, metadata size, firmware size, complemented CRC. With the 8 zero bytes that
        // follow, the header is 24 bytes.
        var header = new[] { 0u, (uint)metadata.Length, (uint)firmware.Length, ~crc }.SelectMany(BitConverter.GetBytes);
        return header.Concat(new byte[8]).Concat(body).ToArray();
    }

    [Fact]
    public void XbinIsParsedIntoHeaderMetadataAndBinaries()
    {
        var firmware = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
        var file = MakeXbin(firmware);

        var xbin = XBinFileParser.FromBytes(file);

        Assert.Equal(100u, xbin.Header.BinariesSize);
        Assert.Equal(1, xbin.Metadata.Revision);
        Assert.Equal(DEVICE_TYPE.DEVICE_IGLA_X, xbin.Metadata.DeviceType);
        Assert.Equal(0x08005800u, xbin.Metadata.StartAddress);
        Assert.Equal("IGLA-X", xbin.Metadata.DescriptorName.ToStringOrDefault("n/a"));
        Assert.True(xbin.Metadata.Settings.TryGetById(PARAM_ID_TYPE.PARAM_ID_DEV_TYPE, out var devType));
        Assert.Equal((byte)DEVICE_TYPE.DEVICE_IGLA_X, devType.AsU8());
        // Only the last 100 bytes are compared, those of the firmware.
        Assert.Equal(firmware, xbin.Binaries[^100..]);
    }

    [Fact]
    public void XbinWithWrongCrcIsRefused()
    {
        var file = MakeXbin(new byte[16]);
        // The last byte is firmware covered by the CRC.
        file[^1] ^= 0xFF;

        Assert.Throws<XBinFileParserInvalidCrcException>(() => XBinFileParser.FromBytes(file));
    }

    [Fact]
    public async Task StmFirmwareInfoIsReadFromImage()
    {
        // Revision 3 description block (83 bytes) at 0x08003500 of an image starting at 0x08000000.
        var info = new byte[83];
        BitConverter.GetBytes(0xAABBCCDDu).CopyTo(info, 0);
        info[4] = 3;
        // BCD date 0x31 0x08 0x15 is 31 August 2015, as asserted below.
        new byte[] { 0x31, 0x08, 0x15, 0 }.CopyTo(info, 7);
        info[27] = (byte)DEVICE_TYPE.DEVICE_IGLA_M;
        "2.5.1"u8.ToArray().CopyTo(info, 28);
        "IGLA-M"u8.ToArray().CopyTo(info, 68);
        // The 0xFF byte at 0x08000000 makes the image start there. The block is split at 64 bytes:
        // 0x3500 + 64 = 0x3540, so its two records are contiguous.
        var parser = await HexLibTests.ParseAsync(
            HexLibTests.HexLine(0x04, 0, 0x08, 0x00),
            HexLibTests.HexLine(0x00, 0x0000, 0xFF),
            HexLibTests.HexLine(0x00, 0x3500, info[..64]),
            HexLibTests.HexLine(0x00, 0x3540, info[64..]),
            HexLibTests.HexLine(0x01, 0));

        var stm = STMFirmwareInfoFactory.ParseSelective(parser).Info;

        Assert.Equal(3, stm.Revision);
        Assert.Equal(DEVICE_TYPE.DEVICE_IGLA_M, stm.DeviceType);
        Assert.Equal(new DateTime(2015, 8, 31), stm.Version.Date);
        Assert.Equal("2.5.1", stm.VersionString.Text);
        Assert.Equal("IGLA-M", stm.DescriptorName.Text);
    }

    [Fact]
    public async Task StmFirmwareInfoOfEncryptedImageComesFromItsMetainformationRecords()
    {
        var info = new byte[27];
        BitConverter.GetBytes(0xAABBCCDDu).CopyTo(info, 0);
        // Offset 5 is read as the memory size. The 27 bytes are split 16 + 11 across two
        // metainformation records.
        info[5] = 128;
        var parser = await HexLibTests.ParseAsync(
            HexLibTests.HexLine(IntelHexParser.MetainformationRecordType, 0, info[..16]),
            HexLibTests.HexLine(IntelHexParser.MetainformationRecordType, 0, info[16..]),
            HexLibTests.HexLine(0x01, 0));

        Assert.True(parser.IsEncriptedFirmware);
        Assert.Equal(128, STMFirmwareInfoFactory.FromData(parser.GetMetainformationData()).MemorySize);
    }

    [Fact]
    public void Raptor2_120IsFoundByItsAdvertisingNameAsADualModeDevice()
    {
        // The BLE name discoverer parses the name twice: the NRF type, then the descriptor type.
        var nrf = DeviceTypeRoutine.computeDeviceType("Raptor2_120", false, out var ok);

        Assert.True(ok);
        Assert.Equal(DEVICE_TYPE.RAPTOR2_120, nrf);
        Assert.True(DeviceTypeRoutine.isDualModeNRF52Device(nrf));
        // The same name with true gives the descriptor type, which differs from the NRF type.
        Assert.Equal(DEVICE_TYPE.RAPTOR1_120, DeviceTypeRoutine.computeDeviceType("Raptor2_120", true, out _));
    }
}
