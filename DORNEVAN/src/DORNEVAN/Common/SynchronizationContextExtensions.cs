/*
 * Helpers for running code on a SynchronizationContext and for choosing where awaits resume. The
 * Post overloads queue an action, with optional state, through static proxy callbacks that unpack
 * a Tuple. The PostAsync overloads also pack a TaskCompletionSource, which the proxy completes
 * when the action returns or faults, so callers can await the queued work. SwitchToContext and
 * ContinueOnSchedulerAwaitable are custom awaiters that resume on a given context or
 * TaskScheduler, and KeepContext and FreeContext are shorthands for ConfigureAwait(true) and
 * ConfigureAwait(false).
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

public static class SynchronizationContextExtensions
{
    public static void Post(this SynchronizationContext context, Action action)
    {
        // The action travels as the post state; PostProxyAction does nothing if the state is not
        // an Action.
        context.Post(PostProxyAction, action);
    }

    public static void Post<TState>(this SynchronizationContext context, TState state, Action<TState> action)
    {
        // `??=` stores the callback delegate in a static field per TState, so later posts reuse it
        // instead of allocating a new one.
        context.Post(PostSto<TState>.Callback ??= PostProxyActionWithState<TState>, Tuple.Create(state, action));
    }

    /// <summary>
    /// The task completes on the context after the action runs, and it is faulted with the action's
    /// exception if the action throws.
    /// </summary>
    public static Task PostAsync(this SynchronizationContext context, Action action)
    {
        var tcs = new TaskCompletionSource();
        context.Post(PostAsyncProxyAction, Tuple.Create(tcs, action));
        return tcs.Task;
    }

    public static Task PostAsync<TState>(this SynchronizationContext context, TState state, Action<TState> action)
    {
        var tcs = new TaskCompletionSource();
        context.Post(PostAsyncStoWithState<TState>.Callback ??= PostAsyncProxyActionWithState<TState>,
            Tuple.Create(tcs, state, action));
        return tcs.Task;
    }

    /// <summary>
    /// Used as `await context.SwitchToContext();` so that the rest of the method runs on that
    /// context.
    /// </summary>
    public static SwitchToSyncContextAwaitable SwitchToContext(this SynchronizationContext self)
    {
        return new SwitchToSyncContextAwaitable(self);
    }

    /// <summary>
    /// Resumes on the captured context, which is also what a plain await does.
    /// </summary>
    public static ConfiguredTaskAwaitable KeepContext(this Task t)
    {
        return t.ConfigureAwait(true);
    }

    public static ConfiguredTaskAwaitable<T> KeepContext<T>(this Task<T> t)
    {
        return t.ConfigureAwait(true);
    }

    public static ConfiguredValueTaskAwaitable KeepContext(this ValueTask t)
    {
        return t.ConfigureAwait(true);
    }

    public static ConfiguredValueTaskAwaitable<T> KeepContext<T>(this ValueTask<T> t)
    {
        return t.ConfigureAwait(true);
    }

    /// <summary>
    /// The continuation may run on any thread, for example a thread-pool thread, instead of the
    /// captured context.
    /// </summary>
    public static ConfiguredTaskAwaitable FreeContext(this Task t)
    {
        return t.ConfigureAwait(false);
    }

    public static ConfiguredTaskAwaitable<T> FreeContext<T>(this Task<T> t)
    {
        return t.ConfigureAwait(false);
    }

    public static ConfiguredValueTaskAwaitable FreeContext(this ValueTask t)
    {
        return t.ConfigureAwait(false);
    }

    public static ConfiguredValueTaskAwaitable<T> FreeContext<T>(this ValueTask<T> t)
    {
        return t.ConfigureAwait(false);
    }

    /// <summary>
    /// Also runs await continuations posted by SwitchToSyncContextAwaitable.
    /// </summary>
    private static void PostProxyAction(object? obj)
    {
        if (obj is Action action)
        {
            action.Invoke();
        }
    }

    /// <summary>
    /// Any failure here throws on the context's thread, because Post gives no channel back to the
    /// caller.
    /// </summary>
    private static void PostProxyActionWithState<TState>(object? obj)
    {
        if (obj is not Tuple<TState, Action<TState>> tuple)
        {
            throw new InvalidOperationException("unable to unpack state");
        }

        var (state, action) = tuple;

        // For a reference or nullable TState, posting null state throws here instead of invoking
        // the action.
        if (state is null)
        {
            throw new InvalidOperationException("input state is null");
        }

        if (action is null)
        {
            throw new InvalidOperationException("input action is null");
        }

        action.Invoke(state);
    }

    /// <summary>
    /// The state must be exactly Tuple&lt;TaskCompletionSource, Action&gt;, the shape that
    /// PostAsync builds.
    /// </summary>
    private static void PostAsyncProxyAction(object? obj)
    {
        if (obj is not Tuple<TaskCompletionSource, Action> tuple)
        {
            throw new InvalidOperationException("unable to unpack state");
        }

        var (taskCompletionSource, action) = tuple;

        if (taskCompletionSource is null)
        {
            throw new InvalidOperationException("input task completion source is null");
        }

        if (action is null)
        {
            throw new InvalidOperationException("input action is null");
        }

        // SetResult runs only after the action returns, so awaiting the task means the action has
        // finished.
        try
        {
            action.Invoke();
            taskCompletionSource.SetResult();
        }
        catch (Exception ex)
        {
            taskCompletionSource.SetException(ex);
        }
    }

    private static void PostAsyncProxyActionWithState<TState>(object? obj)
    {
        if (obj is not Tuple<TaskCompletionSource, TState, Action<TState>> tuple)
        {
            throw new InvalidOperationException("unable to unpack state");
        }

        var (taskCompletionSource, state, action) = tuple;

        if (taskCompletionSource is null)
        {
            throw new InvalidOperationException("input task completion source is null");
        }

        // Unlike the non-async proxy, a null state faults the returned task instead of throwing on
        // the context thread.
        if (state is null)
        {
            taskCompletionSource.SetException(new InvalidOperationException("input state is null"));
            return;
        }

        if (action is null)
        {
            throw new InvalidOperationException("input action is null");
        }

        try
        {
            action.Invoke(state);
            taskCompletionSource.SetResult();
        }
        catch (Exception ex)
        {
            taskCompletionSource.SetException(ex);
        }
    }

    /// <summary>
    /// Each closed generic type has its own static field, which gives one cached callback per
    /// TState.
    /// </summary>
    private static class PostSto<TState>
    {
        public static SendOrPostCallback? Callback;
    }

    private static class PostAsyncStoWithState<TState>
    {
        public static SendOrPostCallback? Callback;
    }

    /// <summary>
    /// The awaiter pattern: GetAwaiter returns the struct itself, and GetResult has no value to
    /// return.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public struct SwitchToSyncContextAwaitable : INotifyCompletion
    {
        private readonly SynchronizationContext syncContext;

        public SwitchToSyncContextAwaitable(SynchronizationContext syncContext)
        {
            this.syncContext = syncContext ?? throw new ArgumentNullException(nameof(syncContext));
        }

        public SwitchToSyncContextAwaitable GetAwaiter()
        {
            return this;
        }

        public void GetResult()
        {
        }

        /// <summary>
        /// Reference comparison: if the code is already on this context, the await continues
        /// synchronously without posting.
        /// </summary>
        public bool IsCompleted => syncContext == SynchronizationContext.Current;

        public void OnCompleted(Action continuation)
        {
            syncContext.Post(PostProxyAction, continuation);
        }
    }


    /// <summary>
    /// Resumes an await on the given TaskScheduler; when the task has already completed, the
    /// continuation runs inline on the current thread and does not hop schedulers.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public struct ContinueOnSchedulerAwaitable : INotifyCompletion
    {
        private readonly Task task;
        private readonly TaskScheduler taskScheduler;
        private readonly bool runSynchronously;

        public ContinueOnSchedulerAwaitable(Task task, TaskScheduler taskScheduler, bool runSynchronously = false)
        {
            this.task = task ?? throw new ArgumentNullException(nameof(task));
            this.taskScheduler = taskScheduler ?? throw new ArgumentNullException(nameof(taskScheduler));
            this.runSynchronously = runSynchronously;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ContinueOnSchedulerAwaitable GetAwaiter()
        {
            return this;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void GetResult()
        {
        }

        public bool IsCompleted
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => task.IsCompleted;
        }

        public void OnCompleted(Action continuation)
        {
            // With CancellationToken.None the continuation runs whatever the task's outcome;
            // ExecuteSynchronously asks the scheduler to run it on the completing thread where it
            // can.
            task.ContinueWith(_ => continuation(), CancellationToken.None,
                runSynchronously ? TaskContinuationOptions.ExecuteSynchronously : TaskContinuationOptions.None,
                taskScheduler);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    public struct ContinueOnSchedulerAwaitable<T> : INotifyCompletion
    {
        private readonly Task<T> task;
        private readonly TaskScheduler taskScheduler;
        private readonly bool runSynchronously;

        public ContinueOnSchedulerAwaitable(Task<T> task, TaskScheduler taskScheduler, bool runSynchronously = false)
        {
            this.task = task ?? throw new ArgumentNullException(nameof(task));
            this.taskScheduler = taskScheduler ?? throw new ArgumentNullException(nameof(taskScheduler));
            this.runSynchronously = runSynchronously;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ContinueOnSchedulerAwaitable<T> GetAwaiter()
        {
            return this;
        }

        /// <summary>
        /// Rethrows a failed task's original exception, not an AggregateException, and blocks only
        /// when it is called before completion.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T GetResult()
        {
            return task.GetAwaiter().GetResult();
        }

        public bool IsCompleted
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => task.IsCompleted;
        }

        public void OnCompleted(Action continuation)
        {
            task.ContinueWith(_ => continuation(), CancellationToken.None,
                runSynchronously ? TaskContinuationOptions.ExecuteSynchronously : TaskContinuationOptions.None,
                taskScheduler);
        }
    }
}
