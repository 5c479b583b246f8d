/*
 * Query for the properties of a device named by a string id, answered with IDeviceProperties in a
 * Result; Default asks with string.Empty as the id.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class DevicePropertiesRequest : IQuery<Result<IDeviceProperties>>
{
    public string DeviceId { get; }

    public DevicePropertiesRequest(string deviceId)
    {
        DeviceId = deviceId;
    }

    public static DevicePropertiesRequest Default { get; } = new(string.Empty);
}
