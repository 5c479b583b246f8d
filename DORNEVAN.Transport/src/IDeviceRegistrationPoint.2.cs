/*
 * One candidate manager source: interface, priority, a TestProvider probe and a RegisterProvider
 * factory taking services.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Transport;

public interface IDeviceRegistrationPoint
{
    string Name { get; }
    PHY_IFACE Interface { get; }
    InterfacePriority Priority { get; }

    bool TestProvider();
    ILowLevelDeviceManager RegisterProvider(IServiceProvider serviceProvider);
}
