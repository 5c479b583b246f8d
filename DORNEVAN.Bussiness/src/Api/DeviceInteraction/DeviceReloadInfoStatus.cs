/*
 * Outcomes of a device info reload, as carried by DeviceReloadInfoResponse.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public enum DeviceReloadInfoStatus
    {
        Success,
        Failure,
        Cancelled,
        InvalidState
    }
}
