/*
 * Maps an SOS-button training start reply to a Result from the CMD_STATUS at its first byte.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct SosButtonTrainingStartParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // The minimum length is the size of CMD_STATUS, so it follows that enum's underlying type
        // rather than a fixed single byte.
        if (bytes.Length < Unsafe.SizeOf<CMD_STATUS>()) {
            return Result
                .From(new InvalidOperationException("Insufficient length to get run command result"));
        }

        // Only OK is success. RUNNING fails here, as do ERROR and unknown values, all with
        // InvalidOperationException; NOT_SUPPORTED gives NotSupportedException.
        return Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes)) switch {
            CMD_STATUS.RUNNING => Result.From(new InvalidOperationException("Unable to start SOS button training on device")),
            CMD_STATUS.OK => Result.Ok(),
            CMD_STATUS.NOT_SUPPORTED => Result.From(new NotSupportedException("SOS button traning command is not supported by device")),
            CMD_STATUS.ERROR => Result.From(new InvalidOperationException("Error occured on executing SOS button training command")),
            _ => Result.From(new InvalidOperationException("Unknow state of SOS button training command"))
        };
    }
}
