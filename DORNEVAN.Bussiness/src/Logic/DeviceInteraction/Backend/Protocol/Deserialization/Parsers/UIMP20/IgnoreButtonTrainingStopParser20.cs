namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

/// <summary>
/// Reads a stop reply as a CMD_STATUS; only OK is success.
/// </summary>
internal readonly struct IgnoreButtonTrainingStopParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // The minimum length is the size of CMD_STATUS, so it follows that enum's underlying type.
        if (bytes.Length < Unsafe.SizeOf<CMD_STATUS>()) {
            return Result
                .From(new InvalidOperationException("Insufficient length to get run command result"));
        }

        // RUNNING is reported as OperationCanceledException, kept apart from the ERROR case.
        return Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes)) switch {
            CMD_STATUS.OK => Result.Ok(),
            CMD_STATUS.RUNNING => Result.From(new OperationCanceledException("Ignore button training is still running on device")),
            CMD_STATUS.NOT_SUPPORTED => Result.From(new NotSupportedException("Ignore button traning command is not supported by device")),
            CMD_STATUS.ERROR => Result.From(new InvalidOperationException("Error occured on executing ignore button traning command")),
            _ => Result.From(new InvalidOperationException("Unknow state of command"))
        };
    }
}
