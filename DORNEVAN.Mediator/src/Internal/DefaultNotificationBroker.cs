/*
 * Broker that keeps its observers in a NotificationBrokerSubcriptions collection and delivers each
 * notification to them one at a time, awaiting each before starting the next. ObserveWith appends
 * a subscription node and hands it back as the IDisposable that unsubscribes. After Dispose, both
 * NotifyAsync and ObserveWith throw ObjectDisposedException.
 */
namespace DORNEVAN.Mediator.Internal
{
    internal sealed class DefaultNotificationBroker<TNotification> : INotificationBroker<TNotification>, IDisposable
        where TNotification : INotification
    {
        private readonly NotificationBrokerSubcriptions<TNotification> subscriptions = new();
        private volatile int isDisposed;

        public int Subscriptions => subscriptions.Count;

        public void Dispose()
        {
            if (isDisposed > 0)
            {
                return;
            }

            subscriptions.Clear();

            Interlocked.Exchange(ref isDisposed, 1);
        }

        public async ValueTask NotifyAsync(TNotification notification, AsyncNotificationOptions options, CancellationToken ct)
        {
            ThrowIfThisIsDisposed();

            // With ContinueOnOtherContext set, continueOnCapturedContext is false, and each await
            // after a handler may resume on another thread.
            bool continueOnCapturedContext = !options.HasFlagFast(AsyncNotificationOptions.ContinueOnOtherContext);

            foreach (var subscription in subscriptions)
            {
                // Sequential awaits: a handler that throws stops delivery to the rest, and a slow
                // handler delays those after it.
                await subscription.NotifyAsync(notification, ct).ConfigureAwait(continueOnCapturedContext);
            }
        }

        public IDisposable ObserveWith(INotificationHandler<TNotification> handler)
        {
            ThrowIfThisIsDisposed();

            var subscriptio = new NotificationBrokerSubcription<TNotification>(handler);
            subscriptions.AddLast(subscriptio);
            return subscriptio;
        }

        private void ThrowIfThisIsDisposed()
        {
            ObjectDisposedException.ThrowIf(isDisposed > 0, this);
        }
    }
}
