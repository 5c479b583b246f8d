/*
 * Result of resetting the current device, given as a reconnect outcome: reconnected, error or
 * timeout.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public enum ReconnectStatus
    {
        Reconnected,
        Error,
        Timeout,
    }

    public class ResetCurrentDeviceResponse
    {
        public ReconnectStatus Status { get; }
        public ResetCurrentDeviceResponse(ReconnectStatus status)
        {
            Status = status;
        }
    }
}
