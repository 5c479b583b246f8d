/*
 * Checks a device's CRC reply against the CRC given at construction. It succeeds only when the
 * two-byte field at offset 9 equals that value, and a reply that is too short fails before
 * anything is read.
 */
using System.Buffers.Binary;
using System.Runtime.InteropServices;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct CRCResponseParser20 : IUserDataProcessor
{
    /// <summary>
    /// CRC that the reply must echo; it is set once by the constructor.
    /// </summary>
    private readonly ushort sourceCRC;
    
    public CRCResponseParser20(ushort sourceCRC)
    {
        this.sourceCRC = sourceCRC;
    }
    
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        // Eleven bytes cover offsets 9–10, which are the last bytes the parser reads.
        if (bytes.Length < 11)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for CRC response; awaiting [{11}]");
        }

        var sp = BinaryPrimitives.ReadUInt32LittleEndian(bytes[..4]);
        var lr = BinaryPrimitives.ReadUInt32LittleEndian(bytes.Slice(4, 4));
        // Read as little-endian, so bytes 0x34 0x12 give 0x1234 for the comparison.
        var crc = BinaryPrimitives.ReadUInt16LittleEndian(bytes.Slice(9, 2));

        if (sourceCRC != crc)
        {
            return new InvalidOperationException($"CRC is not valid: actual [{crc}]; awaiting [{sourceCRC}]");
        }

        return Result.Ok();
    }
}
