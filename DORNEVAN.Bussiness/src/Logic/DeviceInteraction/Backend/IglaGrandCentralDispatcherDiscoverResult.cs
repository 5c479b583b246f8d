/*
 * Holds the outcome of a device discovery: the device found, whether it has a connection, and a
 * status. All three are fixed at construction, and a null device is rejected with
 * ArgumentNullException.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal class IglaGrandCentralDispatcherDiscoverResult
    {
        public readonly IglaDevice ResultingDevice;
        public readonly bool HasDeviceConnection;
        public readonly IglaGrandCentralDispatcherDiscoverStatus Status;

        public IglaGrandCentralDispatcherDiscoverResult(IglaDevice resultingDevice, bool hasDeviceConnection, IglaGrandCentralDispatcherDiscoverStatus status)
        {
            ResultingDevice = resultingDevice ?? throw new System.ArgumentNullException(nameof(resultingDevice));
            HasDeviceConnection = hasDeviceConnection;
            Status = status;
        }
    }
}
