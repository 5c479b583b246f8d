using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DORNEVAN.Common.Threading;

namespace DORNEVAN.Common;

/// <summary>
/// Awaiter extensions
/// </summary>
public static class AwaiterExtensions
{
    /// <summary>
    /// Async void event handler.
    /// </summary>
    /// <param name="self">self task</param>
    public static async void AsSync(this Task self) => await self;

    /// <summary>
    /// Async void event handler.
    /// </summary>
    /// <param name="self">self task</param>
    public static async void AsSync(this ValueTask self) => await self;

    /// <summary>
    /// Async void event handler.
    /// </summary>
    /// <param name="self">self task</param>
    /// <typeparam name="T">type of value</typeparam>
    public static async void AsSync<T>(this ValueTask<T> self) => await self;

    /// <summary>
    /// TimeSpan awaiter
    /// </summary>
    /// <param name="timeSpan">time span</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter GetAwaiter(
        this TimeSpan timeSpan) => Task
            .Delay(timeSpan)
            .GetAwaiter();

    /// <summary>
    /// DateTimeOffset awaiter
    /// </summary>
    /// <param name="dateTimeOffset">date</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter GetAwaiter(
        this DateTimeOffset dateTimeOffset)
        => TimeSpan.FromTicks(Math.Max(0L, (dateTimeOffset - DateTimeOffset.UtcNow).Ticks))
            .GetAwaiter();

    /// <summary>
    /// IEnumerable Task awaiter
    /// </summary>
    /// <param name="self">enumerable tasks</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter GetAwaiter(
        this IEnumerable<Task> self)
        => Task.WhenAll(self)
            .GetAwaiter();

    /// <summary>
    /// Process awaiter
    /// </summary>
    /// <param name="self">process</param>
    /// <returns>awaiter of the exit code</returns>
    public static TaskAwaiter<int> GetAwaiter(this Process self)
    {
        // Completion can come from two places, the Exited handler and the HasExited check below,
        // so TrySetResult is used and the second attempt is ignored. Continuations may run on the
        // thread that raises Exited.
        var tcs = new TaskCompletionSource<int>();
        // Without this the Process never raises Exited, and the task would complete only if the
        // process had already exited.
        self.EnableRaisingEvents = true;
        self.Exited += (o, ev) => tcs.TrySetResult(self.ExitCode);
        // Checked after subscribing, because an exit between the check and the subscription would
        // otherwise be missed and the await would never finish.
        if (self.HasExited)
        {
            tcs.TrySetResult(self.ExitCode);
        }

        return tcs.Task.GetAwaiter();
    }

    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter<(T1, T2)> GetAwaiter<T1, T2>(
        this (Task<T1> Item1, Task<T2> Item2) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2)
            .GetAwaiter();

    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter<(T1, T2, T3)> GetAwaiter<T1, T2, T3>(
        this (Task<T1> Item1, Task<T2> Item2, Task<T3> Item3) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2, tasks.Item3)
            .GetAwaiter();

    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter<(T1, T2, T3, T4)> GetAwaiter<T1, T2, T3, T4>(
        this (Task<T1> Item1, Task<T2> Item2, Task<T3> Item3, Task<T4> Item4) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4)
            .GetAwaiter();

    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter<(T1, T2, T3, T4, T5)> GetAwaiter<T1, T2, T3, T4, T5>(
        this (Task<T1> Item1, Task<T2> Item2, Task<T3> Item3, Task<T4> Item4, Task<T5> Item5) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4, tasks.Item5)
            .GetAwaiter();

    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter<(T1, T2, T3, T4, T5, T6)> GetAwaiter<T1, T2, T3, T4, T5, T6>(
        this (Task<T1> Item1, Task<T2> Item2, Task<T3> Item3, Task<T4> Item4, Task<T5> Item5, Task<T6> Item6) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4, tasks.Item5, tasks.Item6)
            .GetAwaiter();

    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter GetAwaiter(
        this (Task Item1, Task Item2 ) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2)
            .GetAwaiter();
    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter GetAwaiter(
        this (Task Item1, Task Item2, Task Item3) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2, tasks.Item3)
            .GetAwaiter();

    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter GetAwaiter(
        this (Task Item1, Task Item2, Task Item3, Task Item4) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4)
            .GetAwaiter();

    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter GetAwaiter(
        this (Task Item1, Task Item2, Task Item3, Task Item4, Task Item5) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4, tasks.Item5)
            .GetAwaiter();

    /// <summary>
    /// ntuple awaiter
    /// </summary>
    /// <param name="tasks">ntuple awaiter</param>
    /// <returns>awaiter</returns>
    public static TaskAwaiter GetAwaiter(
        this (Task Item1, Task Item2, Task Item3, Task Item4, Task Item5, Task Item6) tasks)
        => TaskEx.WhenAll(
            tasks.Item1, tasks.Item2, tasks.Item3, tasks.Item4, tasks.Item5, tasks.Item6)
            .GetAwaiter();

}
