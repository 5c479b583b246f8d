/*
 * Exposes notifications as an IObservable. Each Subscribe registers its own handler with the
 * mediator. Disposing that subscription first signals OnCompleted to the observer, then
 * unsubscribes the handler.
 */
using DORNEVAN.Mediator.Internal;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace DORNEVAN.Mediator
{
    public static class ReactiveExtensions
    {
        public static IObservable<TNotification> ObserveNotificationsAsReactive<TNotification>(this MediatorService mediator)
            where TNotification : INotification
        {
            return Observable.Create<TNotification>(obs =>
            {
                var subscription = mediator.ObserveNotifications(new ObserverAsNotificationHandler<TNotification>(obs));
                return Disposable.Create(() =>
                {
                    obs.OnCompleted();
                    subscription.Dispose();
                });
            });
        }
    }
}
