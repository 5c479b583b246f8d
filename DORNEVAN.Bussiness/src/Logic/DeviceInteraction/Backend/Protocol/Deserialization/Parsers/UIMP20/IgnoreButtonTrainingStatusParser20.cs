namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

/// <summary>
/// Reads a training status reply; only RUNNING (training goes on) is success.
/// </summary>
internal readonly struct IgnoreButtonTrainingStatusParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // The minimum length follows the size of CMD_STATUS, so the check tracks that enum's
        // underlying type.
        if (bytes.Length < Unsafe.SizeOf<CMD_STATUS>()) {
            return Result
                .From(new InvalidOperationException("Insufficient length to get run command result"));
        }

        // OK (stopped) surfaces as OperationCanceledException, which callers can tell apart from the
        // InvalidOperationException returned for ERROR.
        return Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes)) switch {
            CMD_STATUS.RUNNING => Result.Ok(),
            CMD_STATUS.OK => Result.From(new OperationCanceledException("Ignore button training is stopped on device")),
            CMD_STATUS.NOT_SUPPORTED => Result.From(new NotSupportedException("Ignore button traning command is not supported by device")),
            CMD_STATUS.ERROR => Result.From(new InvalidOperationException("Error occured on executing ignore button traning command")),
            _ => Result.From(new InvalidOperationException("Unknow state of command"))
        };
    }
}
