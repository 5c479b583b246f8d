using System;

namespace DORNEVAN.Mediator.Internal
{
    /// <summary>
    /// Abstract <see cref="INotificationHandler{TNotification}"/> wrapper for a single subcription.
    /// </summary>
    /// <remarks>
    /// A subscription represents a single registration of a handler for a specific notification type.  
    /// Implementations are expected to support adding and disposing of subscriptions, allowing components
    /// to register or unregister interest in specific notifications.  
    /// Useful for organizing collections of <see cref="INotificationHandler{TNotification}"/>s or inökuding handlers.
    /// </remarks>
    /// <typeparam name="TNotification">The type of notification the subscription.</typeparam>
    internal sealed class NotificationBrokerSubcription<TNotification> : IDisposable where TNotification : INotification
    {
        /// <summary>
        /// Gets the owning <see cref="NotificationBrokerSubcriptions{TNotification}"/>.
        /// </summary>
        public NotificationBrokerSubcriptions<TNotification>? Owner { get; internal set; }

        /// <summary>
        /// Gets the <see cref="INotificationHandler{TNotification}"/> subscription.
        /// </summary>
        public INotificationHandler<TNotification> Handler { get; }

        /// <summary>
        /// Gets the next <see cref="NotificationBrokerSubcription{TNotification}"/>.
        /// </summary>
        internal NotificationBrokerSubcription<TNotification>? Next { get; set; }

        /// <summary>
        /// Prev, Next and Owner are maintained by the owning list when it links or unlinks this
        /// node.
        /// </summary>
        internal NotificationBrokerSubcription<TNotification>? Prev { get; set; }

        /// <summary>
        /// Create an instance of the <see cref="NotificationBrokerSubcription{TNotification}"/> class.
        /// </summary>
        /// <param name="handler">The notification handler</param>
        /// <exception cref="ArgumentNullException">The notification handle must not be null.</exception>
        public NotificationBrokerSubcription(INotificationHandler<TNotification> handler)
        {
            // A null handler throws ArgumentNullException, so Handler is never null.
            this.Handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        /// <summary>
        /// Disposes the subscription and removes it from the owning subcription collection.
        /// </summary>
        public void Dispose()
        {
            // Once the node is removed or the list is cleared, Owner is null. Disposing again, or
            // disposing a subscription that was never added, then does nothing.
            Owner?.Remove(this);
        }
    }

}
