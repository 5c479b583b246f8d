using System.IO.Compression;
using System.Text;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Bussiness.Logic.Firmware;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// DORNEVAN.Bussiness FirmwareLoaderService (the loader behind FirmwareModelRequest/CheckFirmwareRequirementsRequest) on files
/// made here: classic Intel HEX, StmX .xbin, Nordic DFU .zip.
/// </summary>
public sealed class FirmwareLoaderTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own temp directory, deleted
    /// with its contents in Dispose.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("fwloader").FullName;

    public void Dispose() => Directory.Delete(dir, true);

    [Fact]
    public async Task Hex_GivesClassicModelWithTheDeviceTypeAndVersionsOfItsDescriptionBlock()
    {
        // STM description block, revision 1 (32 bytes): preamble, revision, memory size, date (d m y),
        // flasher min version 2.5, NRF min version 8.2, two settings page addresses, device type, flags.
        var info = new byte[32];
        // Preamble at offset 0, little-endian. Revision at offset 4.
        BitConverter.GetBytes(0xAABBCCDDu).CopyTo(info, 0);
        info[4] = 1;
        // Day, month, year in BCD: 0x15 0x03 0x24 is 15 March 2024, as asserted below.
        new byte[] { 0x15, 0x03, 0x24 }.CopyTo(info, 7);
        // Two-byte little-endian parts at offset 11: flasher 2.5, then NRF 8.2. The settings page
        // addresses after them stay zero.
        new byte[] { 2, 0, 5, 0, 8, 0, 2, 0 }.CopyTo(info, 11);
        info[27] = (byte)DEVICE_TYPE.DEVICE_IGLA_X;
        // 0x04 sets the upper address 0x0800, so the data lands at 0x08004000. 0x07 carries the
        // description block. The two bytes of 0x06 are the CRC 0x1234, high byte first.
        var path = Write("fw.hex", Encoding.ASCII.GetBytes(string.Join("\n",
            HexRecord(0x04, 0, [0x08, 0x00]),
            HexRecord(0x00, 0x4000, [1, 2, 3, 4]),
            HexRecord(0x07, 0, info),
            HexRecord(0x06, 0, [0x12, 0x34]),
            HexRecord(0x01, 0, []))));

        var result = await FirmwareLoaderService.RunAsync(path);

        Assert.Equal((FirmwareType.Classic, FirmwareValidation.Valid), (result.Type, result.Validation));
        var model = Assert.IsType<ClassicFirmwareModel>(result.Model);
        Assert.Equal(DEVICE_TYPE.DEVICE_IGLA_X, model.FirmwareInfo.DeviceType);
        Assert.Equal(new DateTime(2024, 3, 15), model.FirmwareInfo.Version.Date);
        Assert.Equal((2, 5), (model.FirmwareInfo.FlasherMinVersion.MajorVersion, model.FirmwareInfo.FlasherMinVersion.MinorVersion));
        Assert.Equal((8, 2), (model.FirmwareInfo.NRFMinVersion.MajorVersion, model.FirmwareInfo.NRFMinVersion.MinorVersion));
        Assert.Equal(0x1234, model.FirmwareBinaries.CRC);
    }

    [Fact]
    public async Task XBin_GivesXBinModelWithItsDeviceTypeVersionsAndFirmware_AndACorruptOneFailsItsCrc()
    {
        byte[] firmware = [0xDE, 0xAD, 0xBE, 0xEF, 0x01];
        var file = XBin(DEVICE_TYPE.IGLA_X2_1, "1.2.3", firmware);

        var result = await FirmwareLoaderService.RunAsync(Write("fw.xbin", file));

        Assert.Equal((FirmwareType.XBin, FirmwareValidation.Valid), (result.Type, result.Validation));
        var model = Assert.IsType<XBinFirmwareModel>(result.Model);
        Assert.Equal(DEVICE_TYPE.IGLA_X2_1, model.Metadata.DeviceType);
        Assert.Equal("1.2.3", model.Metadata.VersionString.ToStringOrDefault("n/a"));
        Assert.Equal((2, 5), (model.Metadata.FlasherMinVersion.MajorVersion, model.Metadata.FlasherMinVersion.MinorVersion));
        Assert.Equal(firmware, model.Binaries.SkipHeaderAndMetadataAndTakeBinariesBytes().ToArray());
        Assert.Equal(file, model.Binaries.Original.ToArray());

        // The last byte is firmware covered by the CRC, so validation fails and no model is built.
        file[^1] ^= 0xFF;
        var corrupt = await FirmwareLoaderService.RunAsync(Write("bad.xbin", file));
        Assert.Equal((FirmwareType.XBin, FirmwareValidation.ErrorCrc, null), (corrupt.Type, corrupt.Validation, corrupt.Model));
    }

    [Fact]
    public async Task DfuZip_WithApplication_GivesNordicModel()
    {
        // The manifest names app.bin and app.dat, the entries Zip always adds.
        var path = Zip("app.zip", """{"manifest":{"application":{"bin_file":"app.bin","dat_file":"app.dat"}}}""");

        var result = await FirmwareLoaderService.RunAsync(path);

        Assert.Equal((FirmwareType.NordicDFU, FirmwareValidation.Valid), (result.Type, result.Validation));
        var model = Assert.IsType<NordicDFUFirmwareModel>(result.Model);
        Assert.Equal(path, model.Archive);
        Assert.Equal(("app.dat", "app.bin"), (model.Manifest.Get(DfuType.Application).Init, model.Manifest.Get(DfuType.Application).Firmware));
        Assert.False(model.Manifest.Has(DfuType.Bootloader));
    }

    [Fact]
    public async Task DfuZip_WithBootloaderAndApplicationTogether_IsRefused()
    {
        var path = Zip("both.zip", """{"manifest":{"bootloader":{"bin_file":"bl.bin","dat_file":"bl.dat"},"application":{"bin_file":"app.bin","dat_file":"app.dat"}}}""");

        await Assert.ThrowsAsync<InvalidOperationException>(() => FirmwareLoaderService.RunAsync(path));
    }

    private string Write(string name, byte[] bytes)
    {
        var path = Path.Combine(dir, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    private string Zip(string name, string manifest)
    {
        var path = Path.Combine(dir, name);
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        // Every archive gets these same three entries, whatever its manifest names.
        foreach (var (entry, text) in new[] { ("manifest.json", manifest), ("app.bin", "firmware"), ("app.dat", "init") })
        {
            using var writer = new StreamWriter(zip.CreateEntry(entry).Open());
            writer.Write(text);
        }
        return path;
    }

    private static string HexRecord(byte type, ushort address, byte[] data)
    {
        // Address is high byte first. The length is a single byte, so data must not exceed 255
        // bytes.
        byte[] record = [(byte)data.Length, (byte)(address >> 8), (byte)address, type, .. data];
        var sum = record.Aggregate(0, (s, b) => s + b);
        // The checksum makes the byte sum zero. For 02 0000 04 0800 the sum is 0x0E, so the
        // checksum is 0xF2.
        return ":" + Convert.ToHexString(record) + ((byte)-sum).ToString("X2");
    }

    /// <summary>
    /// Header (format 0, sizes, CRC-32/POSIX of what follows it), metadata revision 0 (80 bytes), firmware.
    /// </summary>
    internal static byte[] XBin(DEVICE_TYPE deviceType, string version, byte[] firmware)
    {
        var metadata = new byte[80];
        // Metadata offsets: type at 4, name at 12, version at 44, BCD date at 60. At 72 come
        // single-byte versions, flasher 2.5 and NRF 8.2, unlike the two-byte pairs of the HEX
        // block.
        BitConverter.GetBytes((uint)deviceType).CopyTo(metadata, 4);
        Encoding.ASCII.GetBytes("IGLA X2").CopyTo(metadata, 12);
        Encoding.ASCII.GetBytes(version).CopyTo(metadata, 44);
        new byte[] { 0x15, 0x03, 0x24 }.CopyTo(metadata, 60);
        new byte[] { 2, 5, 8, 2 }.CopyTo(metadata, 72);
        byte[] body = [.. metadata, .. firmware];

        // CRC-32/POSIX over metadata plus firmware: poly 0x04C11DB7, init 0, most significant bit
        // first, complemented when stored.
        uint crc = 0;
        foreach (var b in body)
        {
            crc ^= (uint)b << 24;
            for (var bit = 0; bit < 8; bit++)
                crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
        }

        // 24-byte header: format 0 left at offset 0, metadata size at 4, firmware size at 8, CRC
        // at 12, the rest zero.
        var header = new byte[24];
        BitConverter.GetBytes(80u).CopyTo(header, 4);
        BitConverter.GetBytes((uint)firmware.Length).CopyTo(header, 8);
        BitConverter.GetBytes(~crc).CopyTo(header, 12);
        return [.. header, .. body];
    }
}
