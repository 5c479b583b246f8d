/*
 * Registration helpers for the notification brokers and query types that MediatorService resolves.
 * The two broker methods register a singleton factory for INotificationBroker<TNotification>, so
 * each provider builds one broker per notification type on first request. AddQueryHandler
 * registers the behavior and the handler as singletons under their own concrete types.
 */
using DORNEVAN.Mediator.Internal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Mediator
{
    public static class HostBuilderExtensions
    {
        public static IServiceCollection AddBufferedNotificationBroker<TNotification>([NotNull] this IServiceCollection self)
            where TNotification : INotification
        {
#pragma warning disable IDE0083 // ?? pattern in Notnull

            ServiceDescriptor descriptor = new(
                typeof(INotificationBroker<TNotification>),
                _ => new DefaultBufferedNotificationBroker<TNotification>(new DefaultNotificationBroker<TNotification>()),
                ServiceLifetime.Singleton);

#pragma warning restore IDE0083 // ?? pattern in Notnull

            // Add, not TryAdd: calling a broker method twice leaves two descriptors, and
            // GetRequiredService returns the one added last.
            self.Add(descriptor);

            return self;
        }

        public static IServiceCollection AddNotificationBroker<TNotification>([NotNull] this IServiceCollection self)
            where TNotification : INotification
        {
#pragma warning disable IDE0083 // ?? pattern in Notnull

            ServiceDescriptor descriptor = new(
                typeof(INotificationBroker<TNotification>),
                _ => new DefaultNotificationBroker<TNotification>(),
                ServiceLifetime.Singleton);

#pragma warning restore IDE0083 // ?? pattern in Notnull

            self.Add(descriptor);

            return self;
        }

        public static IServiceCollection AddQueryHandler<TQuery, TResponse, TQueryHandler, TQueryBehavior>([NotNull] this IServiceCollection self)
            where TQuery : IQuery<TResponse>
            where TQueryHandler : class, IQueryHandler<TQuery, TResponse>
            where TQueryBehavior : class, IQueryBehavior<TQueryHandler, TQuery, TResponse>
        {
            // Registered by concrete type because QueryAsync resolves exactly TQueryBehavior and
            // TQueryHandler; TryAdd leaves an earlier registration in place.
            self.TryAddSingleton<TQueryBehavior>();
            self.TryAddSingleton<TQueryHandler>();

            return self;
        }
    }
}
