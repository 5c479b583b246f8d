/*
 * Though called a command, it is published as a notification: it carries the changed device
 * properties and declares no reply type.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class DeviceConfigurationChangeCommand :
    INotification
{
    public IDeviceProperties DeviceProperties { get; }

    public DeviceConfigurationChangeCommand(IDeviceProperties deviceProperties)
    {
        DeviceProperties = deviceProperties;
    }
}
