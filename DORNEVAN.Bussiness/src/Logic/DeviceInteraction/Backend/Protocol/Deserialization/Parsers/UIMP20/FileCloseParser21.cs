namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Author.GlobalConf;

using DORNEVAN.Common;

/// <summary>
/// OK and RUNNING (the device's answer for a finished close, as for a file open) mean success;
/// other statuses fall through to the unknown-status branch.
/// </summary>
internal readonly struct FileCloseParser21(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // Keeps the unchecked read below from running past an empty span.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file close response; awaiting [{1}]"));
        }

        CMD_STATUS status = Unsafe
            .ReadUnaligned<CMD_STATUS>(
                source: ref MemoryMarshal.GetReference(bytes)
                );

        return status switch {
            CMD_STATUS.OK or CMD_STATUS.RUNNING => Result.Ok(),
            CMD_STATUS.ERROR => Result.From(new InvalidOperationException("Failed to close file")),
            _ => Result.From(new InvalidOperationException("Unknown status for close file command"))
        };
    }
}
