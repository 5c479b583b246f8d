/*
 * Describes one transport's entry point: a named physical interface with a priority, a self-test,
 * and a factory that builds its device manager from a service provider. RfBluetooth has the same
 * value as Normal.
 */
namespace DORNEVAN.Transport;

using Author.GlobalConf;

public enum InterfacePriority
{
    High,
    Normal,
    Low,
    RfBluetooth = Normal,
}

public interface IDeviceRegistrationPoint
{
    string Name { get; }
    PHY_IFACE Interface { get; }
    InterfacePriority Priority { get; }
    bool TestProvider();
    ILowLevelDeviceManager RegisterProvider(IServiceProvider serviceProvider);
}
