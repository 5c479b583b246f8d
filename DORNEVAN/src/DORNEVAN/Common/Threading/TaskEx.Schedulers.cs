using System.Reactive.Concurrency;

namespace DORNEVAN.Common.Threading;

public static partial class TaskEx
{
    /// <summary>
    /// Runs work on thread-pool threads, off the main thread.
    /// </summary>
    public static IScheduler ThreadPoolContext => ThreadPoolScheduler.Instance;

    /// <summary>
    /// Runs reactive work as background tasks on the default task scheduler.
    /// </summary>
    public static IScheduler BackgroundReactiveScheduler => TaskPoolScheduler.Default;

    /// <summary>
    /// Called on the main (UI) thread; throws when that thread has no synchronization context.
    /// </summary>
    public static void SetMainThreadSynchronizationContextFromCurrent() =>
        SetMainThreadSynchronizationContextFrom(SynchronizationContext.Current
            ?? throw new InvalidOperationException("Current thread has no synchronization context!"));
}
