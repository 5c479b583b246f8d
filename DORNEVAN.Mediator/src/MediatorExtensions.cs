/*
 * Convenience overloads that wrap a plain delegate in one of the internal handler adapters and
 * subscribe it through MediatorService.ObserveNotifications. Each returns the subscription
 * IDisposable, and disposing it stops delivery. The Action forms run synchronously and are skipped
 * on a cancelled token. The Func<Task> forms check the token once before calling. The forms taking
 * a CancellationToken hand it to the delegate. The TState forms pass the given state as the first
 * argument.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator.Internal;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Mediator
{
    public static class MediatorExtensions
    {
#pragma warning disable IDE0083 // ?? pattern in Notnull

        /// <summary>
        /// A null action throws ArgumentNullException from the adapter constructor before anything
        /// is subscribed.
        /// </summary>
        public static IDisposable ObserveNotifications<TNotification>([NotNull] this MediatorService self, [NotNull] Action<TNotification> action)
            where TNotification : INotification
        {
            var handler = new AnonymousSerialNotificationHandler<TNotification>(action);
            return self.ObserveNotifications(handler);
        }

        /// <summary>
        /// Both state and action are checked for null when the adapter is built, before the broker
        /// is resolved.
        /// </summary>
        public static IDisposable ObserveNotifications<TState, TNotification>([NotNull] this MediatorService self, [NotNull] TState state, [NotNull] Action<TState, TNotification> action)
            where TNotification : INotification
        {
            var handler = new AnonymousSerialNotificationHandlerWithState<TState, TNotification>(state, action);
            return self.ObserveNotifications(handler);
        }

        /// <summary>
        /// The token is checked only before func starts, since func cannot receive it.
        /// </summary>
        public static IDisposable ObserveNotifications<TNotification>([NotNull] this MediatorService self, [NotNull] Func<TNotification, Task> func)
            where TNotification : INotification
        {
            var handler = new AnonymousNotificationHandler<TNotification>(func);
            return self.ObserveNotifications(handler);
        }

        /// <summary>
        /// state is passed to func on every notification.
        /// </summary>
        public static IDisposable ObserveNotifications<TState, TNotification>([NotNull] this MediatorService self, [NotNull] TState state, [NotNull] Func<TState, TNotification, Task> func)
            where TNotification : INotification
        {
            var handler = new AnonymousNotificationHandlerWithState<TState, TNotification>(state, func);
            return self.ObserveNotifications(handler);
        }

        /// <summary>
        /// The token given to the handler is passed straight into func; checking it is left to
        /// func.
        /// </summary>
        public static IDisposable ObserveNotifications<TNotification>([NotNull] this MediatorService self, [NotNull] Func<TNotification, CancellationToken, Task> func)
            where TNotification : INotification
        {
            var handler = new AnonymousCancellableNotificationHandler<TNotification>(func);
            return self.ObserveNotifications(handler);
        }

        /// <summary>
        /// No up-front cancellation check; func receives state, notification and the token on every
        /// call.
        /// </summary>
        public static IDisposable ObserveNotifications<TState, TNotification>([NotNull] this MediatorService self, [NotNull] TState state, [NotNull] Func<TState, TNotification, CancellationToken, Task> func)
            where TNotification : INotification
        {
            var handler = new AnonymousCancellableNotificationHandlerWithState<TState, TNotification>(state, func);
            return self.ObserveNotifications(handler);
        }

#pragma warning restore IDE0083 // ?? pattern in Notnull

        /// <summary>
        /// Shortcut for the options overload with AsyncNotificationOptions.Defaults; the
        /// cancellation and null checks happen there.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ValueTask<Result> PublishNotificationAsync<TNotification>([NotNull] this MediatorService self, TNotification notification, CancellationToken ct = default)
            where TNotification : INotification
        {
            return self.PublishNotificationAsync(notification, AsyncNotificationOptions.Defaults, ct);
        }
    }
}
