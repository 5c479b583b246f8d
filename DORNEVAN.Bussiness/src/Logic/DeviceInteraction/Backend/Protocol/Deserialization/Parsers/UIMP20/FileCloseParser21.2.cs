/*
 * Close-file parser for replies whose first byte is a generic CMD_STATUS rather than
 * CMD_FS_ID_CLOSE. Only CMD_STATUS_OK succeeds.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FileCloseParser21 : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file close response; awaiting [{1}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        var result = Unsafe.ReadUnaligned<CMD_STATUS>(ref firstByte);

        // Unlike the CRC and erase parsers, this one does not accept continuous operation: that
        // value falls to the default arm and fails as an unknown status.
        return result switch
        {
            CMD_STATUS.CMD_STATUS_OK => Result.Ok(),
            CMD_STATUS.CMD_STATUS_ERROR => new InvalidOperationException("Failed to close file"),
            _ => new InvalidOperationException("Unknown status for close file command")
        };
    }
}
