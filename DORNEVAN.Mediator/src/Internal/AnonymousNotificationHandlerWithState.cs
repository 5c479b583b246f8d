/*
 * Token-less delegate adapter with a fixed state. The token is checked once before the call: a
 * cancelled token yields a cancelled ValueTask and skips func. Otherwise func gets the stored
 * state and the notification.
 */
namespace DORNEVAN.Mediator.Internal
{
    internal class AnonymousNotificationHandlerWithState<TState, TNotification>(
        TState state
        , Func<TState, TNotification, Task> func)
        : INotificationHandler<TNotification>
        where TNotification : INotification
    {
        private readonly TState state = state ?? throw new ArgumentNullException(nameof(state));
        private readonly Func<TState, TNotification, Task> func = func ?? throw new ArgumentNullException(nameof(func));

        public ValueTask HandleAsync(TNotification notification, CancellationToken ct = default)
        {
            return !ct.IsCancellationRequested ? new(func(state, notification)) : ValueTask.FromCanceled(ct);
        }
    }
}
