/*
 * Turns a check-CRC reply into a Result by reading the CMD_STATUS at its first byte; no payload is
 * kept.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct CRCResponseParser21(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // An empty reply becomes a failed Result instead of being read past its end.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException($"Insufficient length [{bytes.Length}] for CRC response; awaiting [{1}]"));
        }

        // OK and RUNNING both count as success. NOT_SUPPORTED gives NotSupportedException, so
        // callers can tell it apart from ERROR and unknown values, which give
        // InvalidOperationException.
        return Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes)) switch {
            CMD_STATUS.OK or CMD_STATUS.RUNNING => Result.Ok(),
            CMD_STATUS.NOT_SUPPORTED => Result.From(new NotSupportedException("Unable to check CRC on device; request may not be fulfilled now")),
            CMD_STATUS.ERROR => Result.From(new InvalidOperationException("Unable to check CRC on device")),
            _ => Result.From(new InvalidOperationException("Unable to determinte status device after check CRC request"))
        };
    }
}
