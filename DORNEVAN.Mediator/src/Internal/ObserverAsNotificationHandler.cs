/*
 * Adapts an IObserver to the notification handler contract by forwarding each notification to its
 * OnNext through the synchronous Handle path of the serial base class.
 */
using System;

namespace DORNEVAN.Mediator.Internal
{
    internal class ObserverAsNotificationHandler<TNotification> : SerialNotificationHandler<TNotification>
        where TNotification : INotification
    {
        private readonly IObserver<TNotification> observer;

        public ObserverAsNotificationHandler(IObserver<TNotification> observer)
        {
            this.observer = observer ?? throw new ArgumentNullException(nameof(observer));
        }

        protected override void Handle(TNotification notification)
        {
            observer.OnNext(notification);
        }
    }
}
