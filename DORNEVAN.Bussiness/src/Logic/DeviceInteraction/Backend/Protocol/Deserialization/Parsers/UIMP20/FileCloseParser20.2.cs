/*
 * Reads the first reply byte as CMD_FS_ID_CLOSE and reports success only for ANSWER_OK.
 * ANSWER_ERROR and any unrecognised value both fail with InvalidOperationException and differ only
 * in their message.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FileCloseParser20 : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file close response; awaiting [{1}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        // ReadUnaligned copies the value out, so the byte does not need to be aligned for the enum
        // type.
        var result = Unsafe.ReadUnaligned<CMD_FS_ID_CLOSE>(ref firstByte);

        return result switch
        {
            CMD_FS_ID_CLOSE.CMD_FS_ID_ANSWER_OK => Result.Ok(),
            CMD_FS_ID_CLOSE.CMD_FS_ID_ANSWER_ERROR => new InvalidOperationException("Failed to close file"),
            _ => new InvalidOperationException("Unknown status for close file command")
        };
    }
}
