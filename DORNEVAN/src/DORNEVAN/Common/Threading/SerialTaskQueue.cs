/*
 * Runs queued work one item at a time, in the order it was enqueued, by chaining each new item as
 * a continuation of the previous task. Under a spin lock, each call reads the last task, continues
 * from it or starts the item on the given factory if there is none, then records the new task as
 * the last. The last task is held only weakly, so once it is collected the next item starts a
 * fresh chain. GetLastTaskAndClear hands out the tail so callers can await pending work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Common.Threading
{
    public sealed class SerialTaskQueue(TaskFactory taskFactory) : ITaskQueue
    {
        private readonly TaskFactory taskFactory = taskFactory ?? throw new ArgumentNullException(nameof(taskFactory));
        /// <summary>
        /// SpinLock is a mutable struct, so this field must stay non-readonly for its lock state to
        /// persist between calls.
        /// </summary>
        private SpinLock spinLock = new SpinLock();

        private readonly WeakReference<Task> lastTask = new WeakReference<Task>(null);

        public Task GetLastTaskAndClear()
        {
            using (spinLock.ScopedLock())
            {
                // With nothing pending, or the last task already collected, callers get a
                // completed task to await.
                Task task = lastTask.TryGetTarget(out var result) ? result : Task.CompletedTask;
                lastTask.SetTarget(null);
                return task;
            }
        }

        public Task EnqueueAsync(Action action, CancellationToken ct)
        {
            return EnqueueAsync<bool>(() =>
            {
                action();
                return true;
            }, ct);
        }

        public Task<T> EnqueueAsync<T>(Func<T> func, CancellationToken ct)
        {
            using (spinLock.ScopedLock())
            {
                Task<T> result;
                // A continuation runs after the previous task ends even if that task faulted or
                // was cancelled, and it ignores ct; only an item that starts an empty chain is run
                // with ct.
                result = (lastTask.TryGetTarget(out var result2) ? result2.ContinueWith((Task _) => func(), TaskContinuationOptions.ExecuteSynchronously) : TaskEx.Run(taskFactory, func, ct));
                lastTask.SetTarget(result);
                return result;
            }
        }

        public Task EnqueueAsync(Func<Task> func, CancellationToken ct)
        {
            using (spinLock.ScopedLock())
            {
                Task result;
                // Unwrap makes the recorded task finish only when the task returned by func
                // finishes, so the next item waits for all of the async work.
                result = (lastTask.TryGetTarget(out var result2) ? result2.ContinueWith((Task _) => func(), TaskContinuationOptions.ExecuteSynchronously).Unwrap() : TaskEx.Run(taskFactory, func, ct));
                lastTask.SetTarget(result);
                return result;
            }
        }

        public Task<T> EnqueueAsync<T>(Func<Task<T>> func, CancellationToken ct)
        {
            using (spinLock.ScopedLock())
            {
                Task<T> result;
                result = (lastTask.TryGetTarget(out var result2) ? result2.ContinueWith((Task _) => func(), TaskContinuationOptions.ExecuteSynchronously).Unwrap() : TaskEx.Run(taskFactory, func, ct));
                lastTask.SetTarget(result);
                return result;
            }
        }

        public void Enqueue(Action action, CancellationToken ct)
        {
            using (spinLock.ScopedLock())
            {
                Task value;
                value = (lastTask.TryGetTarget(out var result) ? result.ContinueWith(delegate
                {
                    action();
                }, TaskContinuationOptions.ExecuteSynchronously) : TaskEx.Run(taskFactory, action, ct));
                lastTask.SetTarget(value);
            }
        }

        public void Enqueue(Func<Task> func, CancellationToken ct)
        {
            using (spinLock.ScopedLock())
            {
                Task value;
                value = (lastTask.TryGetTarget(out var result) ? result.ContinueWith((Task _) => func(), TaskContinuationOptions.ExecuteSynchronously).Unwrap() : TaskEx.Run(taskFactory, func, ct));
                lastTask.SetTarget(value);
            }
        }
    }
}
