/*
 * Immutable response holding the status of a device info reload.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public class DeviceReloadInfoResponse
    {
        public DeviceReloadInfoStatus Status { get; }
        public DeviceReloadInfoResponse(DeviceReloadInfoStatus status)
        {
            Status = status;
        }
    }
}
