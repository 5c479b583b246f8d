/*
 * Collects registration points, then returns the device manager for a requested physical
 * interface, and is disposable.
 */
namespace DORNEVAN.Transport;

using Author.GlobalConf;

public interface IDeviceManagerProvider : IDisposable
{
    void RegisterProvider(IDeviceRegistrationPoint deviceRegistrationPoint);
    ILowLevelDeviceManager GetDeviceManager(PHY_IFACE iface);
}
