using System;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Mediator;


/// <summary>
/// Defines a common contract for notification-based communication.  
/// Acts as both a broker for notifications and a registry for subscriptions.
/// </summary>
/// <remarks>
/// The notification broker provides a thread-safe mechanism for:
/// <list type="bullet">
/// <item><description><see cref="ObserveWith(INotificationHandler{TNotification})"/> to subscribe handler notification-handlers.</description></item>
/// <item><description><see cref="NotifyAsync(TNotification, AsyncNotificationOptions, CancellationToken)"/> to deliver notifications to all subscriber.</description></item>
/// </list>
/// Implementations are expected to be thread-safe and allow concurrent subscription management.  
/// Notifications may be delivered as messages, domain events, or other lightweight publish/subscribe events.
/// </remarks>
/// <typeparam name="TNotification">The type of notification handled by this broker.</typeparam>
public interface INotificationBroker<TNotification> where TNotification : INotification
{
    /// <summary>
    /// Gets the current number of active subscriptions.
    /// </summary>
    /// <remarks>
    /// This value reflects the number of registered observers awaiting notifications.
    /// </remarks>
    int Subscriptions { get; }

    /// <summary>
    /// Attaches a notification handler to the broker.
    /// </summary>
    /// <param name="handler">The handler to subscribe notification.</param>  
    /// <returns>
    /// An <see cref="IDisposable"/> representing the subscription.  
    /// Disposing this object unsubscribes the observer, preventing further delivery of notifications.
    /// </returns>
    IDisposable ObserveWith(INotificationHandler<TNotification> handler);

    /// <summary>
    /// Notify subscriber async.
    /// </summary>
    /// <param name="notification">The notification.</param>
    /// <param name="options">Specifies the options <see cref="AsyncNotificationOptions"/>.</param>
    /// <param name="ct">Cancellation token</param>
    /// <returns>The <see cref="ValueTask"/> to await.</returns>
    ValueTask NotifyAsync(TNotification notification, AsyncNotificationOptions options, CancellationToken ct);
}
