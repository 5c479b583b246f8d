/*
 * Immutable response that wraps the device properties object it is given, passed in as is and not
 * checked for null.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;


namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public class DevicePropertiesResponse
    {
        public IDeviceProperties DeviceProperties { get; }

        public DevicePropertiesResponse(IDeviceProperties deviceProperties)
        {
            DeviceProperties = deviceProperties;
        }
    }
}
