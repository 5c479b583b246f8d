namespace DORNEVAN.Mediator;

/// <summary>
/// Marker interface to represent a notification
/// </summary>
public interface INotification
{
}
