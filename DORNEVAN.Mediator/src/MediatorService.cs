/*
 * Entry point that looks up the broker for a notification type, or the behavior and handler for a
 * query, from the service provider on every call rather than caching them. Brokers must be
 * registered per notification type beforehand, since GetRequiredService throws
 * InvalidOperationException when none is found. Queries pass through the resolved behavior, which
 * receives the resolved handler and decides how to call it.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Mediator
{
    public class MediatorService
    {
        private readonly IServiceProvider serviceProvider;

        public MediatorService(IServiceProvider serviceProvider) => this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));

#pragma warning disable IDE0083 // ?? pattern in Notnull

        public IDisposable ObserveNotifications<TNotification>([NotNull] INotificationHandler<TNotification> handler)
            where TNotification : INotification
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            return serviceProvider.GetRequiredService<INotificationBroker<TNotification>>().ObserveWith(handler);
        }

        public void PublishNotification<TNotification>([NotNull] TNotification notification)
            where TNotification : INotification
        {
            if (notification is null)
            {
                throw new ArgumentNullException(nameof(notification));
            }

            // Fire-and-forget: the method returns without awaiting, handing the ValueTask to
            // AsBackgroundTask, with no cancellation token.
            serviceProvider.GetRequiredService<INotificationBroker<TNotification>>()
                .NotifyAsync(notification, AsyncNotificationOptions.Defaults, CancellationToken.None)
                .AsBackgroundTask();
        }

        public ValueTask<Result> PublishNotificationAsync<TNotification>([NotNull] TNotification notification, AsyncNotificationOptions options, CancellationToken ct = default)
            where TNotification : INotification
        {
            // Cancellation is checked before the null check, so a cancelled token returns
            // Result.Cancelled even for a null notification.
            if (ct.IsCancellationRequested)
            {
                return Result.Cancelled(ct);
            }

            if (notification is null)
            {
                throw new ArgumentNullException(nameof(notification));
            }

            return serviceProvider.GetRequiredService<INotificationBroker<TNotification>>()
                .NotifyAsync(notification, options, ct)
                .ToResult(true);
        }

        public ValueTask<TResponse> QueryAsync<TQuery, TResponse, TQueryHandler, TQueryBehavior>([NotNull] TQuery request, CancellationToken ct = default)
            where TQuery : IQuery<TResponse>
            where TQueryHandler : IQueryHandler<TQuery, TResponse>
            where TQueryBehavior : IQueryBehavior<TQueryHandler, TQuery, TResponse>
        {
            if (ct.IsCancellationRequested)
            {
                return ValueTask.FromCanceled<TResponse>(ct);
            }

            // Resolved by the exact generic types given, which must be registered under those
            // types, as AddQueryHandler does. The request is not null-checked here and goes to the
            // behavior as given.
            var behavior = serviceProvider.GetRequiredService<TQueryBehavior>();
            var handlerProxy = serviceProvider.GetRequiredService<TQueryHandler>();
            return behavior.HandleQueryAsync(handlerProxy, request, ct);
        }

#pragma warning restore IDE0083 // ?? pattern in Notnull
    }
}
