/*
 * Lets `await` apply directly to values that are not tasks, and starts tasks without waiting for
 * them. The GetAwaiter extensions turn a TimeSpan or DateTimeOffset into a Task.Delay, a task
 * sequence into Task.WhenAll, a Process into its exit code, and tuples of two to six tasks into
 * one combined wait through TaskEx.WhenAll. The AsSync overloads await inside async void, so the
 * caller continues at once and gets nothing back.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using DORNEVAN.Common.Threading;

namespace DORNEVAN.Common;

public static class AwaiterExtensions
{
    /// <summary>
    /// The caller cannot observe completion, and a fault from the task is rethrown inside an async
    /// void method, where no caller can catch it.
    /// </summary>
    public static async void AsSync(this Task self)
    {
        await self;
    }

    public static async void AsSync(this ValueTask self)
    {
        await self;
    }

    public static async void AsSync<T>(this ValueTask<T> self)
    {
        await self;
    }

    public static TaskAwaiter GetAwaiter(this TimeSpan timeSpan)
    {
        return Task.Delay(timeSpan).GetAwaiter();
    }

    /// <summary>
    /// DateTimeOffset subtraction compares UTC instants, so the target's offset does not matter; a
    /// target 5 seconds ahead becomes Task.Delay(5 s).
    /// </summary>
    public static TaskAwaiter GetAwaiter(this DateTimeOffset dateTimeOffset)
    {
        var now = DateTimeOffset.UtcNow;
        // A date in the past gives a negative span; it is clamped to zero, so the await completes
        // at once.
        var timeSpan = dateTimeOffset - now;
        if (timeSpan < TimeSpan.Zero)
        {
            timeSpan = TimeSpan.Zero;
        }

        return timeSpan.GetAwaiter();
    }

    /// <summary>
    /// An empty sequence completes at once; if several tasks fail, await rethrows the first
    /// exception.
    /// </summary>
    public static TaskAwaiter GetAwaiter(this IEnumerable<Task> self)
    {
        return Task.WhenAll(self).GetAwaiter();
    }

    public static TaskAwaiter<int> GetAwaiter(this Process self)
    {
        var tcs = new TaskCompletionSource<int>();
        // Without this, the Exited event is never raised.
        self.EnableRaisingEvents = true;
        self.Exited += (o, ev) => tcs.TrySetResult(self.ExitCode);
        // Covers a process that exited before the handler was attached; TrySetResult makes a
        // second completion from the event harmless.
        if (self.HasExited)
        {
            tcs.TrySetResult(self.ExitCode);
        }

        return tcs.Task.GetAwaiter();
    }

    /// <summary>
    /// Allows `var (a, b) = await (t1, t2);`; the combining and ordering of results are left to
    /// TaskEx.WhenAll.
    /// </summary>
    public static TaskAwaiter<(T1, T2)> GetAwaiter<T1, T2>(this (Task<T1>, Task<T2>) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2).GetAwaiter();
    }

    public static TaskAwaiter<(T1, T2, T3)> GetAwaiter<T1, T2, T3>(this (Task<T1>, Task<T2>, Task<T3>) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2, tasks.Item3).GetAwaiter();
    }

    public static TaskAwaiter<(T1, T2, T3, T4)> GetAwaiter<T1, T2, T3, T4>(
        this (Task<T1>, Task<T2>, Task<T3>, Task<T4>) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4).GetAwaiter();
    }

    public static TaskAwaiter<(T1, T2, T3, T4, T5)> GetAwaiter<T1, T2, T3, T4, T5>(
        this (Task<T1>, Task<T2>, Task<T3>, Task<T4>, Task<T5>) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4, tasks.Item5).GetAwaiter();
    }

    public static TaskAwaiter<(T1, T2, T3, T4, T5, T6)> GetAwaiter<T1, T2, T3, T4, T5, T6>(
        this (Task<T1>, Task<T2>, Task<T3>, Task<T4>, Task<T5>, Task<T6>) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4, tasks.Item5, tasks.Item6)
            .GetAwaiter();
    }

    /// <summary>
    /// Forms for tasks without results, used as `await (t1, t2);`.
    /// </summary>
    public static TaskAwaiter GetAwaiter(this (Task, Task) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2).GetAwaiter();
    }

    public static TaskAwaiter GetAwaiter(this (Task, Task, Task) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2, tasks.Item3).GetAwaiter();
    }

    public static TaskAwaiter GetAwaiter(this (Task, Task, Task, Task) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4).GetAwaiter();
    }

    public static TaskAwaiter GetAwaiter(this (Task, Task, Task, Task, Task) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4, tasks.Item5).GetAwaiter();
    }

    public static TaskAwaiter GetAwaiter(this (Task, Task, Task, Task, Task, Task) tasks)
    {
        return TaskEx.WhenAll(tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4, tasks.Item5, tasks.Item6)
            .GetAwaiter();
    }
}
