/*
 * Base for synchronous query handlers: Handle runs inline and its result is wrapped; the token is
 * ignored.
 */
namespace DORNEVAN.Mediator
{
    public abstract class SerialQueryHandler<TQuery, TResponse> : IQueryHandler<TQuery, TResponse>
        where TQuery : IQuery<TResponse>
    {
        protected abstract TResponse Handle(TQuery request);

        public ValueTask<TResponse> HandleAsync(TQuery request, CancellationToken ct = default) => ValueTask.FromResult(Handle(request));
    }
}
