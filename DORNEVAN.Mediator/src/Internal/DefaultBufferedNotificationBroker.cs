/*
 * Decorator over another broker that remembers the latest published notification and replays it to
 * each new observer. Publishing and subscription counting are forwarded unchanged to the inner
 * broker, and disposing this broker disposes the inner one when it is disposable.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Mediator.Internal
{
    internal sealed class DefaultBufferedNotificationBroker<TNotification>(
        INotificationBroker<TNotification> notificationBroker)
        : INotificationBroker<TNotification>, IDisposable
        where TNotification : INotification
    {
        private readonly INotificationBroker<TNotification> notificationBroker = notificationBroker ?? throw new ArgumentNullException(nameof(notificationBroker));
        private TNotification? lastNotification;

        public int Subscriptions => notificationBroker.Subscriptions;

        public void Dispose() => (notificationBroker as IDisposable)?.Dispose();

        public ValueTask NotifyAsync(TNotification notification, AsyncNotificationOptions options, CancellationToken ct = default)
        {
            // Stored before forwarding, so the notification is kept for later observers even when
            // the inner broker has no subscribers or throws.
            lastNotification = notification;
            return notificationBroker.NotifyAsync(notification, options, ct);
        }

        public IDisposable ObserveWith(INotificationHandler<TNotification> handler)
        {
            var disposable = notificationBroker.ObserveWith(handler);

            if (lastNotification != null)
            {
                handler.HandleAsync(lastNotification).AsSync();
            }

            return disposable;
        }
    }
}
