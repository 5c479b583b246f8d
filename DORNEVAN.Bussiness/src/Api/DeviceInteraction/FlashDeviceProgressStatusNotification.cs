using DORNEVAN.Mediator;
using Gress;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

/// <summary>
/// Progress while flashing, as a Gress Percentage.
/// </summary>
public class FlashDeviceProgressStatusNotification : INotification
{
    public Percentage Percentage { get; }

    /// <summary>
    /// The progress as the app (DORNEVAN.Presentation.Wpf) reads it, packets done of all packets: the percentage of 100.
    /// </summary>
    public double CurrentPacket => Percentage.Value;
    public double OverallPackets => 100;

    public FlashDeviceProgressStatusNotification(Percentage percentage)
    {
        Percentage = percentage;
    }
}
