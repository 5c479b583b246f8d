/*
 * Plugs the virtual COM transport into device registration as a medium-priority USB interface.
 * Each RegisterProvider call resolves the logger factory from the container and builds a new
 * device manager. GetRequiredService throws if no logger factory is registered. TestProvider
 * always reports the provider as usable.
 */
using Author.GlobalConf;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Transport.Usb.StmVirtualCom;

public sealed class StmVirtualComDeviceRegistrationPoint : IDeviceRegistrationPoint
{
    public string Name => "STM Virtual COM";

    public PHY_IFACE_TYPE Interface => PHY_IFACE_TYPE.USB;
    public InterfacePriority Priority => InterfacePriority.Medium;

    public ILowLevelDeviceManager RegisterProvider(IServiceProvider serviceProvider)
    {
        var factory = serviceProvider.GetRequiredService<ILoggerFactory>();
        return new StmVirtualComLowLevelDeviceManager(factory);
    }

    public bool TestProvider() => true;
}
