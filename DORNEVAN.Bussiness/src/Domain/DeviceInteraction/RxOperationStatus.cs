/*
 * Two enums: the outcome of a receive operation, and the state of a sent packet (sent, sent
 * without waiting, timeout or failure).
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public enum RxOperationStatus
    {
        Success,
        ErrorDeviceNotPresented,
        ErrorDeviceNotConnected,
        ErrorPacketLost,
        ErrorUserInterrupt,
    }

    public enum RxOperationPacketStatus
    {
        Sent,
        SentNoWait,
        Timeout,
        Failure,
    }
}
