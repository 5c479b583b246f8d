/*
 * Maps the one-byte status a device returns for a CRC check onto a Result. OK and continuous
 * operation both count as success. Not-supported and error each give their own exception, and any
 * other value is treated as an unknown device state.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct CRCResponseParser21 : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException($"Insufficient length [{bytes.Length}] for CRC response; awaiting [{1}]");
        }
        
        // The first byte is reinterpreted in place as CMD_STATUS without a copy, and the length
        // check above guards the read.
        ref var firstByte = ref MemoryMarshal.GetReference(bytes);
        ref var crcResult = ref Unsafe.As<byte, CMD_STATUS>(ref firstByte);

        return crcResult switch
        {
            CMD_STATUS.CMD_STATUS_ERR_CONTINUAOUS_OPERATION or CMD_STATUS.CMD_STATUS_OK => Result.Ok(),
            CMD_STATUS.CMD_STATUS_ERR_NOT_SUPPORT => new NotSupportedException("Unable to check CRC on device; request may not be fulfilled now"),
            CMD_STATUS.CMD_STATUS_ERROR => new InvalidOperationException("Unable to check CRC on device"),
            _ => new InvalidOperationException("Unable to determinte status device after check CRC request")
        };
    }
}
