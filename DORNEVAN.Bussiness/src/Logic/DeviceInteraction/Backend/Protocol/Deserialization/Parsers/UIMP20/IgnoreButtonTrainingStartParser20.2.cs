/*
 * Reads the reply to starting ignore-button training as an IgnoreModeStartResult<CMD_STATUS> laid
 * over the start of the span. It returns the Timeout as an int unless the status is not-supported
 * or error.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct IgnoreButtonTrainingStartParser20 : IUserDataProcessor<int>
{
    public Result<int> Execute(ReadOnlySpan<byte> bytes)
    {
        // The required length is the runtime size of the result struct, so it follows that
        // struct's layout rather than a fixed byte count.
        if (bytes.Length < Unsafe.SizeOf<IgnoreModeStartResult<CMD_STATUS>>())
        {
            return new InvalidOperationException("Insufficient length to get run command result");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        ref var parseResult = ref Unsafe.As<byte, IgnoreModeStartResult<CMD_STATUS>>(ref firstByte);

        return parseResult.Result switch
        {
            CMD_STATUS.CMD_STATUS_ERR_NOT_SUPPORT => new NotSupportedException("Ignore button traning command is not supported by device"),
            CMD_STATUS.CMD_STATUS_ERROR => new InvalidOperationException("Error occured on executing ignore button traning command"),
            _ => (int)parseResult.Timeout,
        };
    }
}
