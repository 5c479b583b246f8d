/*
 * Reports whether ignore-button training is still running, based on the reply's leading
 * CMD_STATUS. Continuous operation is the success case, while CMD_STATUS_OK becomes an
 * OperationCanceledException saying training has stopped.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct IgnoreButtonTrainingStatusParser20 : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        // The length is measured in CMD_STATUS's size, so the in-place read below stays inside the
        // span.
        if (bytes.Length < Unsafe.SizeOf<CMD_STATUS>())
        {
            return new InvalidOperationException("Insufficient length to get run command result");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        ref var commandResult = ref Unsafe.As<byte, CMD_STATUS>(ref firstByte);

        // Callers that poll get a failed Result once training ends; not-supported, error and
        // unknown codes each give their own exception.
        return commandResult switch
        {
            CMD_STATUS.CMD_STATUS_ERR_CONTINUAOUS_OPERATION => Result.Ok(),
            CMD_STATUS.CMD_STATUS_OK => new OperationCanceledException("Ignore button training is stopped on device"),
            CMD_STATUS.CMD_STATUS_ERR_NOT_SUPPORT => new NotSupportedException("Ignore button traning command is not supported by device"),
            CMD_STATUS.CMD_STATUS_ERROR => new InvalidOperationException("Error occured on executing ignore button traning command"),
            _ => new InvalidOperationException("Unknow state of command"),
        };
    }
}
