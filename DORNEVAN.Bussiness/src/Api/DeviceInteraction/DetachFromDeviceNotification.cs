/*
 * Notification that reports a detach from the device with its DetachStatus and no other data.
 */
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class DetachFromDeviceNotification : INotification
{
    public readonly DetachStatus Status;

    public DetachFromDeviceNotification(DetachStatus status)
    {
        Status = status;
    }
}
