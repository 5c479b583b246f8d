/*
 * Result of a device scan: the physical interface scanned, from the Author GlobalConf type, and
 * whether the scan succeeded.
 */
using Author;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public class ScanningForDevicesResponse
    {
        public GlobalConf.PHY_IFACE_TYPE Interface { get; }
        public bool Success { get; }
        public ScanningForDevicesResponse(GlobalConf.PHY_IFACE_TYPE iface, bool success)
        {
            Interface = iface;
            Success = success;
        }
    }
}
