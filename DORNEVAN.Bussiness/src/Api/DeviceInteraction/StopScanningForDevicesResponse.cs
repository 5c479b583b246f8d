/*
 * Response with no data, returned when a device scan is stopped.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public class StopScanningForDevicesResponse
    {
        public StopScanningForDevicesResponse()
        {
        }
    }
}
