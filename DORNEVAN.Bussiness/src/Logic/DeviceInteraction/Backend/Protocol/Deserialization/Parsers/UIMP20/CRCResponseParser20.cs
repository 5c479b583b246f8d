/*
 * Validates the reply to a run command that carries a CRC. The reply needs at least 11 bytes, and
 * it passes only when the little-endian 16-bit value at offset 9 equals the CRC given at
 * construction.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

/// <summary>
/// USBtoSTM/STMtoUSB
/// Run command, crc
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct CRCResponseParser20(ushort sourceCRC) : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        const int AwaitedSize = 4/*ushort, ushort*/ + 4/*uint address*/ + 1 + 2/*ushort crc*/;
        if (bytes.Length < AwaitedSize)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for CRC response; awaiting [{AwaitedSize}]");
        }
        _ = BinaryPrimitives.ReadUInt32LittleEndian(bytes.Slice(0, 4));
        _ = BinaryPrimitives.ReadUInt32LittleEndian(bytes.Slice(4, 4));
        // Bytes 0-7 are read and discarded and byte 8 is skipped, so the CRC sits in bytes 9 and
        // 10.
        var crc = BinaryPrimitives.ReadUInt16LittleEndian(bytes.Slice(9, 2));
        if (sourceCRC != crc)
        {
            return new InvalidOperationException($"CRC is not valid: actual [{crc}]; awaiting [{sourceCRC}]");
        }
        return Result.Ok();
    }
}
