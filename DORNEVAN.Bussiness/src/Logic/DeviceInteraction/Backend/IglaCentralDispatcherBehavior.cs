/*
 * A query pipeline behavior that does not call the handler itself but hands the call to a shared
 * ITaskQueue and returns the queue's task, so the handler runs whenever the queue executes it. The
 * same cancellation token goes to both the queue and the handler.
 */
using DORNEVAN.Common.Threading;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal sealed class IglaCentralDispatcherBehavior<TQueryHandler, TQuery, TResponse> : IQueryBehavior<TQueryHandler, TQuery, TResponse>
    where TQueryHandler : IQueryHandler<TQuery, TResponse>
    where TQuery : IQuery<TResponse>
{
    private readonly ITaskQueue taskQueue;

    public IglaCentralDispatcherBehavior(
        ITaskQueue taskQueue)
    {
        this.taskQueue = taskQueue ?? throw new ArgumentNullException(nameof(taskQueue));
    }

    public ValueTask<TResponse> HandleQueryAsync(
        TQueryHandler handlerProxy,
        TQuery request,
        CancellationToken cancellationToken)
    {
        // The lambda defers the call: HandleAsync starts only when the queue invokes the delegate,
        // and its ValueTask is turned into a Task for the queue.
        return new ValueTask<TResponse>(taskQueue.EnqueueAsync<TResponse>(() =>
        {
            return handlerProxy.HandleAsync(request, cancellationToken).AsTask();
        }, cancellationToken));
    }
}
