/*
 * Base for synchronous notification handlers. HandleAsync returns a cancelled ValueTask without
 * calling Handle if the token is set; otherwise it runs Handle inline, and exceptions from Handle
 * throw from HandleAsync directly.
 */
namespace DORNEVAN.Mediator
{
    public abstract class SerialNotificationHandler<TNotification> : INotificationHandler<TNotification>
        where TNotification : INotification
    {
        protected abstract void Handle(TNotification notification);

        public ValueTask HandleAsync(TNotification notification, CancellationToken ct = default)
        {
            if (ct.IsCancellationRequested)
            {
                return ValueTask.FromCanceled(ct);
            }

            Handle(notification);
            return ValueTask.CompletedTask;
        }
    }
}
