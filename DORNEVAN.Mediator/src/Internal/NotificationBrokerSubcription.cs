/*
 * Node that binds one handler to a NotificationBrokerSubcriptions collection. Prev, Next and Owner
 * are link fields for that collection, and IsLinked is true while Owner is set. Disposing the node
 * asks Owner to remove it, once. Notify and NotifyAsync forward a notification to the handler.
 */
using DORNEVAN.Common;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Mediator.Internal
{
    internal sealed class NotificationBrokerSubcription<TNotification> : IDisposable
        where TNotification : INotification
    {
        private volatile int isDisposed;
        private readonly INotificationHandler<TNotification> handler;

        internal NotificationBrokerSubcription<TNotification>? Prev;
        internal NotificationBrokerSubcription<TNotification>? Next;
        internal NotificationBrokerSubcriptions<TNotification>? Owner;

        public bool IsLinked
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => Owner != null;
        }

        public NotificationBrokerSubcription(INotificationHandler<TNotification> handler) => this.handler = handler ?? throw new ArgumentNullException(nameof(handler));

        public void Dispose()
        {
            // Later calls return at once; when Owner is null, the node is only marked disposed.
            if (isDisposed > 0)
            {
                return;
            }

            Owner?.Remove(this);

            Interlocked.Exchange(ref isDisposed, 1);
        }

        /// <summary>
        /// Uses the handler's default token, so no cancellation reaches it, and passes the returned
        /// ValueTask to AsSync.
        /// </summary>
        public void Notify(TNotification notification)
        {
            var handlerNullable = handler;
            if (handlerNullable != null)
            {
                handlerNullable.HandleAsync(notification).AsSync();
            }
        }

        public ValueTask NotifyAsync(TNotification notification, CancellationToken cancellationToken)
        {
            var handlerNullable = handler;
            if (handlerNullable != default(INotificationHandler<TNotification>))
            {
                return handlerNullable.HandleAsync(notification, cancellationToken);
            }

            return ValueTask.CompletedTask;
        }
    }
}
