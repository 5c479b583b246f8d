using System;

namespace DORNEVAN.Mediator;

/// <summary>
/// Options for async executation of notifications.
/// </summary>
[Flags]
public enum AsyncNotificationOptions
{
    /// <summary>Defaults are parallel execution on the current context.</summary>
    Defaults = 0,
    /// <summary>Every <see cref="INotificationHandler{TNotification}"/> is executed sequentally.
    /// Note: synchrounous handlers (<see cref="IObserver{T}"/>) are always executed sequentially because they are treated as synchronous handlers.</summary>
    Sequential = 1 << 0,
    /// <summary>Continues the async notification handler execution on any other context then the current one.</summary>
    ContinueOnOtherContext = 1 << 2,
}
