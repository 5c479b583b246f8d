/*
 * Synchronous Action adapter that passes a fixed state with each notification. The base class
 * skips the call on a cancelled token, and a null state or action throws at construction.
 */
namespace DORNEVAN.Mediator.Internal
{
    internal sealed class AnonymousSerialNotificationHandlerWithState<TState, TNotification>(
        TState state
        , Action<TState, TNotification> action)
        : SerialNotificationHandler<TNotification>
        where TNotification : INotification
    {
        private readonly TState state = state ?? throw new ArgumentNullException(nameof(state));
        private readonly Action<TState, TNotification> action = action ?? throw new ArgumentNullException(nameof(action));

        protected override void Handle(TNotification notification) => action(state, notification);
    }
}
