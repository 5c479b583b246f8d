/*
 * Wraps a delegate that receives the token as a notification handler; the token is passed straight
 * to func with no prior check, and a null func throws at construction.
 */
namespace DORNEVAN.Mediator.Internal
{
    internal sealed class AnonymousCancellableNotificationHandler<TNotification>(
        Func<TNotification, CancellationToken, Task> func)
        : INotificationHandler<TNotification>
        where TNotification : INotification
    {
        private readonly Func<TNotification, CancellationToken, Task> func = func ?? throw new ArgumentNullException(nameof(func));

        public ValueTask HandleAsync(TNotification notification, CancellationToken ct = default) => new(func(notification, ct));
    }
}
