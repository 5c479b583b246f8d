/*
 * Maps a settings-reset reply to a Result from the CMD_STATUS at its first byte, without
 * distinguishing kinds of failure.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct ResetNRFSettingsParser20(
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

        CMD_STATUS status = Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes));

        // OK and RUNNING are success. Every other status, NOT_SUPPORTED included, collapses into
        // one InvalidOperationException.
        return status switch {
            CMD_STATUS.OK or CMD_STATUS.RUNNING => Result.Ok(),
            _ => Result.From(new InvalidOperationException("Failed to reset NRF settings do default state"))
        };
    }
}
