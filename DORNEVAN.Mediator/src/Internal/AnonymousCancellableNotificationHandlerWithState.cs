/*
 * Wraps a delegate that receives a fixed state, the notification and the token. State is passed as
 * the first argument on every call, and the token reaches func unchecked. A null state or func
 * throws at construction.
 */
namespace DORNEVAN.Mediator.Internal
{
    internal sealed class AnonymousCancellableNotificationHandlerWithState<TState, TNotification>(
        TState state
        , Func<TState, TNotification, CancellationToken, Task> func)
        : INotificationHandler<TNotification>
        where TNotification : INotification
    {
        private readonly TState state = state ?? throw new ArgumentNullException(nameof(state));
        private readonly Func<TState, TNotification, CancellationToken, Task> func = func ?? throw new ArgumentNullException(nameof(func));

        public ValueTask HandleAsync(TNotification notification, CancellationToken ct = default) => new(func(state, notification, ct));
    }
}
