using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

/// <summary>
/// Request to detach from the current device.
/// </summary>
public readonly struct DetachFromDeviceRequest : IQuery<Result>
{
    public static DetachFromDeviceRequest Current { get; } = new DetachFromDeviceRequest();
}
