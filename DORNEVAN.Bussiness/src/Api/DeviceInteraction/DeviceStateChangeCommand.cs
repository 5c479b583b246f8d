/*
 * Notification pairing an interface value with the device's properties; a null properties object
 * throws at construction, so subscribers can read it without checking, while the interface value
 * is taken as given.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class DeviceStateChangeCommand : INotification
{
    public PHY_IFACE Interface { get; }
    public IDeviceProperties Properties { get; }

    public DeviceStateChangeCommand(PHY_IFACE iface, IDeviceProperties properties)
    {
        Interface = iface;
        Properties = properties ?? throw new ArgumentNullException(nameof(properties));
    }
}
