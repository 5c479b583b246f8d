/*
 * Confirms that ignore-button training has stopped: the reply's leading CMD_STATUS must be OK.
 * Continuous operation is reported as an OperationCanceledException because training is still
 * running, which is the reverse of the mapping used when polling training status.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct IgnoreButtonTrainingStopParser20 : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        // The size check uses the enum's runtime size, matching the in-place reinterpretation
        // below.
        if (bytes.Length < Unsafe.SizeOf<CMD_STATUS>())
        {
            return new InvalidOperationException("Insufficient length to get run command result");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        ref var commandResult = ref Unsafe.As<byte, CMD_STATUS>(ref firstByte);

        // Not-supported, error and any unlisted code fail with their own exceptions.
        return commandResult switch
        {
            CMD_STATUS.CMD_STATUS_OK => Result.Ok(),
            CMD_STATUS.CMD_STATUS_ERR_CONTINUAOUS_OPERATION => new OperationCanceledException("Ignore button training is still running on device"),
            CMD_STATUS.CMD_STATUS_ERR_NOT_SUPPORT => new NotSupportedException("Ignore button traning command is not supported by device"),
            CMD_STATUS.CMD_STATUS_ERROR => new InvalidOperationException("Error occured on executing ignore button traning command"),
            _ => new InvalidOperationException("Unknow state of command"),
        };
    }
}
