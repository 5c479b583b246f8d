/*
 * Query behavior that adds no work: HandleQueryAsync passes the request and token straight to the
 * handler and returns its ValueTask unchanged, so any exception or cancellation comes from the
 * handler itself.
 */
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Mediator
{
    public sealed class DefaultQueryBehavior<TQueryHandler, TQuery, TResponse> : IQueryBehavior<TQueryHandler, TQuery, TResponse>
        where TQueryHandler : IQueryHandler<TQuery, TResponse>
        where TQuery : IQuery<TResponse>
    {
#pragma warning disable IDE0083 // ?? pattern in Notnull

        public ValueTask<TResponse> HandleQueryAsync([NotNull] TQueryHandler handlerProxy, [NotNull] TQuery request, CancellationToken cancellationToken)
            => handlerProxy.HandleAsync(request, cancellationToken);

#pragma warning restore IDE0083 // ?? pattern in Notnull
    }
}
