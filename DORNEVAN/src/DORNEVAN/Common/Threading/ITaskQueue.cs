/*
 * Queues actions or task-producing functions; the EnqueueAsync overloads return a Task, carrying
 * the function's result type where there is one, while Enqueue returns nothing.
 */
namespace DORNEVAN.Common.Threading;


public interface ITaskQueue
{
  Task EnqueueAsync(Action action, CancellationToken ct);
  Task<T> EnqueueAsync<T>(Func<T> func, CancellationToken ct);
  Task EnqueueAsync(Func<Task> func, CancellationToken ct);
  Task<T> EnqueueAsync<T>(Func<Task<T>> func, CancellationToken ct);
  void Enqueue(Action action, CancellationToken ct);
  void Enqueue(Func<Task> func, CancellationToken ct);
}
