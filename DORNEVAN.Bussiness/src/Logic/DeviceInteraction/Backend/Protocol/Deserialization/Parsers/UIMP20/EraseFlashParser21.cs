/*
 * Maps an erase-flash reply to a Result. Unlike EraseFlashParser20, the status is a CMD_STATUS at
 * the first byte rather than a TRG at offset 9.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Author.GlobalConf;

using DORNEVAN.Common;

internal readonly struct EraseFlashParser21(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // Only an empty reply is rejected, because nothing past the status is read.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for erase flash response; awaiting [{1}]"));
        }

        // RUNNING is accepted like OK, so an erase still in progress counts as success.
        // NOT_SUPPORTED gives NotSupportedException; ERROR and unknown values give
        // InvalidOperationException.
        return Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes)) switch {
            CMD_STATUS.OK or CMD_STATUS.RUNNING => Result.Ok(),
            CMD_STATUS.NOT_SUPPORTED => Result.From(new NotSupportedException("Unable to erase flash on device; request may not be fulfilled now")),
            CMD_STATUS.ERROR => Result.From(new InvalidOperationException("Unable to erase flash on device")),
            _ => Result.From(new InvalidOperationException("Unable to determinte status device after erase flash request"))
        };
    }
}
