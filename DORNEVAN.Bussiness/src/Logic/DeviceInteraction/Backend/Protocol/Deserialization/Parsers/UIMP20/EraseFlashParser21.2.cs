/*
 * Maps the leading status byte of an erase-flash reply onto a Result. OK and continuous operation
 * are success, not-supported becomes NotSupportedException, error becomes
 * InvalidOperationException, and any other value is an unknown state.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct EraseFlashParser21 : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for erase flash response; awaiting [{1}]");
        }

        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        // The status is reinterpreted in place from the first byte, and nothing after it is
        // examined, so any trailing payload is ignored.
        ref var tarValue = ref Unsafe.As<byte, CMD_STATUS>(ref firstByte);

        return tarValue switch
        {
            CMD_STATUS.CMD_STATUS_ERR_CONTINUAOUS_OPERATION or CMD_STATUS.CMD_STATUS_OK => Result.Ok(),
            CMD_STATUS.CMD_STATUS_ERR_NOT_SUPPORT => new NotSupportedException("Unable to erase flash on device; request may not be fulfilled now"),
            CMD_STATUS.CMD_STATUS_ERROR => new InvalidOperationException("Unable to erase flash on device"),
            _ => new InvalidOperationException("Unable to determinte status device after erase flash request")
        };
    }
}
