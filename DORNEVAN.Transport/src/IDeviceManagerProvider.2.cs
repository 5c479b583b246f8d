/*
 * Contract for adding registration points and fetching the manager for a physical interface.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Transport;

public interface IDeviceManagerProvider : IDisposable
{
    void RegisterProvider(IDeviceRegistrationPoint deviceRegistrationPoint);
    ILowLevelDeviceManager GetDeviceManager(PHY_IFACE iface);
}
