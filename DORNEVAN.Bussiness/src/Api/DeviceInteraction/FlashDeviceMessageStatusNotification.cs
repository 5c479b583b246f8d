/*
 * Notification carrying a text status message during flashing; the message is stored as given,
 * null included.
 */
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class FlashDeviceMessageStatusNotification : INotification
{
    public string Message { get; }

    public FlashDeviceMessageStatusNotification(string message)
    {
        Message = message;
    }
}
