/*
 * Maps a reboot reply to a Result from the CMD_STATUS at its first byte.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;


using Author.GlobalConf;

internal readonly struct STMResetParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // An empty reply fails before reading.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for NRF settings reset response; awaiting [{1}]"));
        }

        // OK and RUNNING are success. NOT_SUPPORTED gives NotSupportedException. PAUSED, ERROR and
        // unknown values all give InvalidOperationException with distinct messages, so their cause
        // can only be told from the message.
        return Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes)) switch {
            CMD_STATUS.OK or CMD_STATUS.RUNNING => Result.Ok(),
            CMD_STATUS.NOT_SUPPORTED => Result.From(new NotSupportedException("Reboot command is not supported by device")),
            CMD_STATUS.PAUSED => Result.From(new InvalidOperationException("Unable to reboot; command is in pause state")),
            CMD_STATUS.ERROR => Result.From(new InvalidOperationException("Unable to reboot; device is not able to run right now")),
            _ => Result.From(new InvalidOperationException("Internal/unknown error or command is not supported"))
        };
    }
}
