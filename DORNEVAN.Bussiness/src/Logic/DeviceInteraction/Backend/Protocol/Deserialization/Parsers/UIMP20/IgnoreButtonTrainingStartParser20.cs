/*
 * Maps a start-training reply to a Result by rejecting two CMD_STATUS values at its first byte and
 * accepting all others.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Common;

using Author.GlobalConf;

internal readonly struct IgnoreButtonTrainingStartParser20(
    ) : IUserDataProcessor 
{
    public Result Execute(
        ReadOnlySpan<byte> bytes
        )
    {
        // An empty reply fails before the status is read.
        if (bytes.Length < 1) {
            return Result
                .From(new InvalidOperationException("Insufficient length to get run command result"));
        }

        ref CMD_STATUS result = ref Unsafe.As<Byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes));

        if (result == CMD_STATUS.NOT_SUPPORTED) {
            return Result.From(new NotSupportedException("Ignore button traning command is not supported by device"));
        }

        if (result == CMD_STATUS.ERROR) {
            return Result.From(new InvalidOperationException("Error occured on executing ignore button traning command"));
        }

        // Any status other than NOT_SUPPORTED and ERROR reaches this point and counts as success,
        // including values outside the enum.
        return Result.Ok();
    }
}
