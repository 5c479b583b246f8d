/*
 * Open-file parser for replies whose first byte is a CMD_STATUS. CMD_STATUS_OK succeeds,
 * CMD_STATUS_ERROR means the open failed, and anything else is reported as an invalid status.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FileOpenParser21 : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file open response; awaiting [{1}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        var result = Unsafe.ReadUnaligned<CMD_STATUS>(ref firstByte);

        // Timeout, not-supported and continuous operation are not handled separately, so they
        // reach the default arm.
        return result switch
        {
            CMD_STATUS.CMD_STATUS_OK => Result.Ok(),
            CMD_STATUS.CMD_STATUS_ERROR => new InvalidOperationException("Failed to open file"),
            _ => new InvalidOperationException("Invalid status for open file command")
        };
    }
}
