using HexLib;
using HexLib.Binary;
using Xunit;

namespace DORNEVAN.Tests;

public class HexLibTests
{
    // One Intel HEX line: :LLAAAATT<data>CC, CC = two's complement of the byte sum.
    internal static string HexLine(byte type, ushort address, params byte[] data)
    {
        // The length byte limits data to 255 bytes. The address is high byte first.
        var bytes = new byte[] { (byte)data.Length, (byte)(address >> 8), (byte)address, type }.Concat(data).ToArray();
        var checksum = (byte)-bytes.Sum(b => b);
        return ":" + Convert.ToHexString(bytes) + checksum.ToString("X2");
    }

    internal static async Task<IntelHexParser> ParseAsync(params string[] lines)
    {
        // The temp file is removed even when parsing throws.
        var path = Path.GetTempFileName();
        await File.WriteAllLinesAsync(path, lines);
        try { return await IntelHexParser.FromFileAsync(path, false, CancellationToken.None); }
        finally { File.Delete(path); }
    }

    [Fact]
    public async Task HexFileBecomesBinariesWithStartAddressDataAndCrc()
    {
        var data = Enumerable.Range(0, 20).Select(i => (byte)i).ToArray();
        // Upper address 0x0800 puts data at 0x08000010. The two data records are contiguous
        // (0x10–0x1F, 0x20–0x23), so the binary is the 20 bytes in order. Record 0x05 gives run
        // address 0x08000101.
        var parser = await ParseAsync(
            HexLine(0x04, 0, 0x08, 0x00),
            HexLine(0x00, 0x0010, data[..16]),
            HexLine(0x00, 0x0020, data[16..]),
            HexLine(0x05, 0, 0x08, 0x00, 0x01, 0x01),
            HexLine(IntelHexParser.CRCRecordType, 0, 0x12, 0x34),
            HexLine(0x01, 0));

        Assert.True(parser.Valid);
        Assert.False(parser.IsEncriptedFirmware);
        var binaries = IntelHexBinaries.FromIntelHexParser(parser);
        Assert.Equal(0x08000010u, binaries.StartAddress);
        Assert.Equal(0x08000101u, binaries.RunAddress);
        Assert.True(binaries.CRCDefined);
        Assert.Equal(0x1234, binaries.CRC);
        Assert.Equal(data, binaries.ConvertToBin());
    }

    [Fact]
    public async Task MalformedLineIsRefused()
    {
        var good = HexLine(0x00, 0, 1, 2, 3);
        // The real checksum of this line is 0xF7 (byte sum 0x09), so 00 is wrong.
        var badChecksum = good[..^2] + "00";

        var parser = await ParseAsync(badChecksum, HexLine(0x01, 0));

        Assert.False(parser.Valid);
        var path = Path.GetTempFileName();
        // Dropping the leading ':' leaves the line without its prefix, which this call must reject
        // with the prefix exception.
        await File.WriteAllLinesAsync(path, [good[1..]]);
        await Assert.ThrowsAsync<IntelHexRecordParserPrefixException>(() => IntelHexParser.FromFileAsync(path, true, CancellationToken.None));
        File.Delete(path);
    }
}
