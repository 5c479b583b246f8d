/*
 * Wraps a token-less delegate as a notification handler. Because func cannot observe the token,
 * HandleAsync checks it once up front and returns a cancelled ValueTask without calling func.
 */
namespace DORNEVAN.Mediator.Internal
{
    internal class AnonymousNotificationHandler<TNotification>(
        Func<TNotification, Task> func)
        : INotificationHandler<TNotification>
        where TNotification : INotification
    {
        private readonly Func<TNotification, Task> func = func ?? throw new ArgumentNullException(nameof(func));

        public ValueTask HandleAsync(TNotification notification, CancellationToken ct = default)
        {
            return !ct.IsCancellationRequested ? new(func(notification)) : ValueTask.FromCanceled(ct);
        }
    }
}
