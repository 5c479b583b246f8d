/*
 * Runs a synchronous Action for each notification through SerialNotificationHandler, which skips
 * it when the token is already cancelled.
 */
namespace DORNEVAN.Mediator.Internal
{
    internal sealed class AnonymousSerialNotificationHandler<TNotification>(
        Action<TNotification> action)
        : SerialNotificationHandler<TNotification>
        where TNotification : INotification
    {
        private readonly Action<TNotification> action = action ?? throw new ArgumentNullException(nameof(action));

        protected override void Handle(TNotification notification) => action(notification);
    }
}
