/*
 * Reads a CMD_STATUS from the start of a file-open reply and turns it into a success or error
 * Result.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

/// <summary>
/// OK and RUNNING both mean the file is open; any unlisted value becomes an invalid-status error.
/// </summary>
internal readonly struct FileOpenParser21(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // An empty span leaves nothing for GetReference to point at, so it becomes an error
        // Result.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for file open response; awaiting [{1}]"));
        }

        // ReadUnaligned has no alignment requirement, so the reply can start at any address.
        CMD_STATUS status = Unsafe
            .ReadUnaligned<CMD_STATUS>(
                source: ref MemoryMarshal.GetReference(bytes)
                );

        // ERROR also yields InvalidOperationException; only its message tells it apart from an
        // unknown value.
        return status switch {
            CMD_STATUS.OK or CMD_STATUS.RUNNING => Result.Ok(),
            CMD_STATUS.ERROR => Result.From(new InvalidOperationException("Failed to open file")),
            _ => Result.From(new InvalidOperationException("Invalid status for open file command"))
        };
    }
}
