/*
 * Plugs the STM virtual COM transport into the device registry as a USB interface of normal
 * priority, creating a device manager from the container's logger factory.
 */
using Author.GlobalConf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

#pragma warning disable CA1812

namespace DORNEVAN.Transport.Usb.StmVirtualCom;

public sealed class StmVirtualComDeviceRegistrationPoint : IDeviceRegistrationPoint
{
    public string Name => "STM Virtual COM";

    public PHY_IFACE Interface => PHY_IFACE.PHY_USB;

    public InterfacePriority Priority => InterfacePriority.Normal;

    /// <summary>
    /// Each call builds a new manager; GetRequiredService throws if no ILoggerFactory is
    /// registered.
    /// </summary>
    public ILowLevelDeviceManager RegisterProvider(IServiceProvider serviceProvider) =>
        new StmVirtualComLowLevelDeviceManager(serviceProvider.GetRequiredService<ILoggerFactory>());

    public bool TestProvider() => true;
}
