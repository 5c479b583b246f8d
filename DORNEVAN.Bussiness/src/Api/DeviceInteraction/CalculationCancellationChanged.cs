using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

/// <summary>
/// Published when a key calculation run has stopped on its cancellation.
/// </summary>
public class CalculationCancellationChanged : INotification
{
    public bool Cancelled { get; }

    public CalculationCancellationChanged(bool cancelled)
    {
        Cancelled = cancelled;
    }
}
