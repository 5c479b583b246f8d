/*
 * Lets a handler be written as a synchronous Handle method: HandleSerial calls it directly, and
 * HandleAsync runs it on the caller's thread, returning a completed ValueTask that carries any
 * exception Handle throws.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Mediator.Internal
{
    /// <summary>
    /// Serialize notification handling.
    /// </summary>
    internal abstract class SerialNotificationHandler<TNotification> : INotificationHandler<TNotification>
        where TNotification : INotification
    {
        internal void HandleSerial(TNotification notification) => Handle(notification);
        protected abstract void Handle(TNotification notification);
        async ValueTask INotificationHandler<TNotification>.HandleAsync(TNotification notification, CancellationToken ct)
        {
            Handle(notification);
            await ValueTask.CompletedTask;
        }
    }

}
