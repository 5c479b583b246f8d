using DORNEVAN.Mediator;
using Gress;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

/// <summary>
/// Progress while flashing, as a Gress Percentage.
/// </summary>
public class FlashDeviceProgressStatusNotification : INotification
{
    public Percentage Percentage { get; }

    public FlashDeviceProgressStatusNotification(Percentage percentage)
    {
        Percentage = percentage;
    }
}
