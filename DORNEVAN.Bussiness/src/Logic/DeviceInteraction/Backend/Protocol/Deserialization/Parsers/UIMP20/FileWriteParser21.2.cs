/*
 * Parses a file-write reply that begins with a CMD_STATUS byte followed by a 32-bit integer at
 * offset 1. It returns that integer unless the status is not-supported, error or timeout.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct FileWriteParser21 : IUserDataProcessor<int>
{
    public Result<int> Execute(ReadOnlySpan<byte> bytes)
    {
        // Five bytes are required up front, so even a failure reply must carry the integer field.
        if (bytes.Length < 5)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for file write response; awaiting [{5}]");
        }
        
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        ref var writeResult = ref Unsafe.As<byte, CMD_STATUS>(ref firstByte);

        if (writeResult == CMD_STATUS.CMD_STATUS_ERR_NOT_SUPPORT)
        {
            return new NotSupportedException("Failed to write data, because command is not supported by device");
        }

        if (writeResult == CMD_STATUS.CMD_STATUS_ERROR)
        {
            return new InvalidOperationException("Failed to write data, because of internal error");
        }

        if (writeResult == CMD_STATUS.CMD_STATUS_TIMEOUT)
        {
            return new InvalidOperationException("Failed to write data, becuase device is not ready to write");
        }

        // Any status other than the three failures, including unknown values, falls through to
        // reading the integer in native byte order.
        ref var currentByte = ref Unsafe.Add(ref firstByte, 1);
        return Unsafe.ReadUnaligned<int>(ref currentByte);
    }
}
