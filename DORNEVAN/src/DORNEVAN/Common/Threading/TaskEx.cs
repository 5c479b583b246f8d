/*
 * Starts work on a TaskFactory, turns task outcomes into Result values, retries Result-returning
 * delegates, and runs delegates fire-and-forget with exception callbacks. Public overloads that
 * take no factory pass DefaultFactory to the factory overloads. Those end in TaskFactory.StartNew
 * with the factory's own scheduler, and they unwrap the task when the delegate returns one. The
 * RunScheduled family returns a disposable whose cancellation token gates the started task, so the
 * caller can cancel the work without holding it. There are two pieces of shared static state. One
 * is a main-thread SynchronizationContext with its Rx scheduler, which
 * SetMainThreadSynchronizationContextFrom must set before MainThreadContext, MainThreadScheduler
 * or IsCurrentThreadMain are read. The other is a default serial queue that the queue-less
 * EnqueueAsync overloads use.
 */
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common.Threading;

public static partial class TaskEx
{
    /// <summary>
    /// Overloads that take no factory reach this scheduler through DefaultFactory.
    /// </summary>
    public static readonly TaskScheduler DefaultScheduler = TaskScheduler.Default;
    /// <summary>
    /// Static initializers in this file run top to bottom, so this field must stay below
    /// DefaultScheduler and above DefaultSerialTaskQueue, which reads it during type
    /// initialization.
    /// </summary>
    public static readonly TaskFactory DefaultFactory = new(DefaultScheduler);
    
    /// <summary>
    /// Cached completed tasks, so a Task&lt;bool&gt; method returning a constant can reuse one
    /// instance instead of allocating a new one.
    /// </summary>
    public static readonly Task<bool> BooleanTrue = Task.FromResult(true);
    public static readonly Task<bool> BooleanFalse = Task.FromResult(false);
    
    /// <summary>
    /// Waits for whichever comes first, the task or the token. If the token wins, the task is not
    /// cancelled and keeps running; only this wait ends. The token's callback completes tcs, and
    /// Task.WhenAny reports which task finished first. If the token is already cancelled, Register
    /// runs the callback at once, so tcs is complete before WhenAny is called.
    /// </summary>
    public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken token)
    {
        var tcs = new TaskCompletionSource<bool>();
        // The registration is disposed when the block exits, so a later cancellation no longer
        // touches tcs. Passing tcs as callback state avoids capturing it in a closure.
        using (token.Register(s => (s as TaskCompletionSource<bool>)!.TrySetResult(true), tcs))
        {
            var any = task;
            // If the winner is not the original task, the token fired, and that becomes an
            // OperationCanceledException carrying the token.
            if (any != await Task.WhenAny(task, tcs.Task))
                throw new OperationCanceledException(token);

            // The task has finished by this point, so this await yields its value or rethrows its
            // own exception or cancellation.
            return await task;
        }
    }
    
    /// <summary>
    /// Task.FromCanceled needs a token that is already cancelled and throws
    /// ArgumentOutOfRangeException otherwise, so call this only on a cancelled token.
    /// </summary>
    public static Task<T> AsCancelled<T>(this CancellationToken self)
    {
        return Canceled<T>(self);
    }
    
    /// <summary>
    /// Only constructs a CancellationTokenTaskSource&lt;T&gt; around the token; when its task
    /// completes is decided by that type.
    /// </summary>
    public static CancellationTokenTaskSource<T> FromCancellationToken<T>(this CancellationToken self)
    {
        return new CancellationTokenTaskSource<T>(self);
    }
    
    /// <summary>
    /// Maps the task's final state onto a Result. Success becomes Ok, cancellation becomes
    /// Cancelled, and a fault becomes Error carrying only the first inner exception of the
    /// AggregateException, so any further inner exceptions are dropped. The exception or
    /// cancellation of self never reaches the returned task. configureAwait only chooses between
    /// ExecuteSynchronously and RunContinuationsAsynchronously; in both cases the continuation uses
    /// ContinueWith's default scheduler, not a captured synchronization context.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough, DebuggerDisableUserUnhandledExceptions]
    public static Task<Result> ToResult(
        this Task self,
        bool configureAwait = true)
    {
        var continuationOptions =
            configureAwait ?
                TaskContinuationOptions.ExecuteSynchronously : TaskContinuationOptions.RunContinuationsAsynchronously;
        return self
        .ContinueWith(t =>
        {
            if (t.IsCompletedSuccessfully)
            {
                return Result.Ok();
            }
            if (t.IsCanceled)
            {
                return Result.Cancelled();
            }
            if (t.IsFaulted)
            {
                // A faulted task holds an AggregateException, and the pattern takes its first
                // inner exception.
                if (t.Exception?.InnerException is { } exception)
                {
                    return Result.Error(exception);
                }
            }
            
            // Reached only when a faulted task has no inner exception, because a finished task is
            // always successful, cancelled or faulted.
            return Result.InvalidOperation("Unknown error while trying to convert to Result type");
        }, continuationOptions);
    }

    /// <summary>
    /// Same mapping as the non-generic overload. t.Result is read only after
    /// IsCompletedSuccessfully, so reading it neither blocks nor throws.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough, DebuggerDisableUserUnhandledExceptions]
    public static Task<Result<T>> ToResult<T>(
        this Task<T> self,
        bool configureAwait = true)
    {
        var continuationOptions =
            configureAwait ?
                TaskContinuationOptions.ExecuteSynchronously : TaskContinuationOptions.RunContinuationsAsynchronously;
        return self.ContinueWith(t =>
        {
            if (t.IsCompletedSuccessfully)
            {
                return Result.Ok(t.Result);
            }

            if (t.IsCanceled)
            {
                return Result.Cancelled<T>();
            }

            if (t.IsFaulted)
            {
                if (t.Exception?.InnerException is { } exception)
                    return Result.Error<T>(exception);
            }

            return Result.InvalidOperation<T>("Unknown error while trying to convert to Result type");
        }, continuationOptions);
    }

    /// <summary>
    /// A ValueTask that is already complete is mapped without awaiting. A pending one is awaited,
    /// and any exception it throws, OperationCanceledException included, becomes Error. So
    /// cancellation that happens after the call is reported as Error, not Cancelled.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough, DebuggerDisableUserUnhandledExceptions]
    public static async ValueTask<Result> ToResult(
        this ValueTask self,
        bool configureAwait = true)
    {
        if (self.IsCompleted)
        {
            if (self.IsCanceled)
            {
                return Result.Cancelled();
            }
            
            // AsTask on a completed faulted ValueTask gives a faulted Task. Its AggregateException
            // is unwrapped to the first inner exception, and the two fallbacks cover a null inner
            // or outer exception.
            if (self.IsFaulted)
            {
                var exception = self.AsTask().Exception;
                return exception?.InnerException is { } innerException ? 
                    Result.Error(innerException) : exception is not null ?
                        Result.Error(exception): 
                        Result.Error(new InvalidOperationException("Invalid operation happened without exception"));
            }

            // Complete, not cancelled and not faulted means the ValueTask succeeded.
            return Result.Ok();
        }
        
        try
        {
            // With configureAwait true the method resumes on the captured context; with false it
            // resumes on any thread. Either way, whether the await throws decides the Result.
            await self.ConfigureAwait(configureAwait);

            return Result.Ok();
        }
        catch (Exception exception)
        {
            return Result.Error(exception);
        }
    }
    
    /// <summary>
    /// Same flow as the non-generic ValueTask overload. When the ValueTask is already complete and
    /// successful, the value comes from self.Result without an await.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough, DebuggerDisableUserUnhandledExceptions]
    public static async ValueTask<Result<T>> ToResult<T>(
        this ValueTask<T> self,
        bool configureAwait = true)
    {
        if (self.IsCompleted)
        {
            if (self.IsCanceled)
            {
                return Result.Cancelled<T>();
            }

            if (self.IsFaulted)
            {
                var exception = self.AsTask().Exception;
                return exception?.InnerException is {} innerException ? 
                    Result.Error<T>(innerException) :
                    exception is not null ?
                        Result.Error<T>(exception):
                        Result.Error<T>(new InvalidOperationException("Invalid operation happened without exception"));
            }

            return Result.Ok(self.Result);
        }
        
        try
        {
            // The awaited T becomes Result<T> through the return type's implicit conversion. A
            // thrown exception, cancellation included, lands in the catch as Error.
            return await self.ConfigureAwait(configureAwait);
        }
        catch (Exception exception)
        {
            return Result.Error<T>(exception);
        }
    }
    
    /// <summary>
    /// Failures come back as a Result built from an exception through implicit conversion; nothing
    /// is thrown. Each pass starts the work again. The token is checked once before any await, never
    /// between passes. A retryCount of 0 returns the maximum-retry error without starting the work,
    /// and a negative one returns ArgumentOutOfRangeException.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static async Task<Result> RetryAsync(
        this Func<Task<Result>> self, 
        int retryCount, 
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        } 
        
        if (retryCount < 0)
        {
            return new ArgumentOutOfRangeException(nameof(retryCount));
        } 

        // Example with retryCount 3: if the first two results fail and the third succeeds, self
        // runs three times and the third result is returned. If all three fail, the loop ends with
        // retry at 3, and the maximum-retry error replaces the errors those results held.
        var retry = 0;
        while (retry < retryCount)
        {
            // An exception thrown by self or by its task is not caught here; it ends the loop and
            // faults the returned task.
            var result = await self().ConfigureAwait(false);
            // The Result is tested through its conversion to bool, and a successful one is
            // returned unchanged.
            if (result)
            {
                return result;
            }

            retry++;
        }

        return new InvalidOperationException("Maximum retry count reached");
    }

    /// <summary>
    /// Same rules as the non-generic overload: each pass starts the work again, the token is checked
    /// only at entry, 0 returns the maximum-retry error without starting the work, and a negative
    /// count returns an error result.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static async Task<Result<T>> RetryAsync<T>(
        this Func<Task<Result<T>>> self, 
        int retryCount, 
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        } 
        
        if (retryCount < 0)
        {
            return new ArgumentOutOfRangeException(nameof(retryCount));
        } 

        // Counts passes the same way as the non-generic overload. There is no delay between
        // passes, so a failing delegate is called again right away.
        var retry = 0;
        while (retry < retryCount)
        {
            // Each Result<T> is tested by its bool conversion, and the first successful one is
            // returned as it is.
            var result = await self().ConfigureAwait(false);
            if (result)
            {
                return result;
            }

            retry++;
        }

        return new InvalidOperationException("Maximum retry count reached");
    }

    /// <summary>
    /// Follows the same contract as the Task-returning overloads. A cancelled token or a negative
    /// count returns an error Result at once. A count of 0 returns the maximum-retry error without
    /// calling self. Otherwise self runs up to retryCount times, until one result converts to true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static async ValueTask<Result> RetryAsync(
        this Func<ValueTask<Result>> self, 
        int retryCount, 
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        } 
        
        if (retryCount < 0)
        {
            return new ArgumentOutOfRangeException(nameof(retryCount));
        } 
        
        // Each pass starts the work again and awaits its new ValueTask once.
        for (var retry = 0; retry < retryCount; retry++)
        {
            var result = await self().ConfigureAwait(false);
            if (result)
            {
                return result;
            }
        }

        // Reached after retryCount failed passes, or at once when retryCount is 0.
        return new InvalidOperationException("Maximum retry count reached");
    }

    /// <summary>
    /// ValueTask form of the Result&lt;T&gt; overload, with the same entry checks and the same loop
    /// of up to retryCount passes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static async ValueTask<Result<T>> RetryAsync<T>(
        this Func<ValueTask<Result<T>>> self, 
        int retryCount, 
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        } 
        
        if (retryCount < 0)
        {
            return new ArgumentOutOfRangeException(nameof(retryCount));
        } 
        
        for (var retry = 0; retry < retryCount; retry++)
        {
            // Each call produces a new ValueTask, which is awaited once and not kept.
            var result = await self().ConfigureAwait(false);
            if (result)
            {
                return result;
            }
        }

        return new InvalidOperationException("Maximum retry count reached");
    }

    /// <summary>
    /// Awaits the task and absorbs any exception it ends with, cancellation included. The returned
    /// task therefore completes normally unless filter or finalAction throws. With a filter, the
    /// exception goes only to the filter. With a null filter, it is handed to
    /// Debugger.BreakForUserUnhandledException instead. finalAction runs last on every path, after
    /// the filter.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
    public static async Task OverrideExceptionHandler(
        this Task self, 
        Action<Exception>? filter,
        Action? finalAction = null)
    {
        try
        {
            await self;
        }
        catch (Exception ex)
        {
            // Calling the filter and checking it for null are separate steps. A filter that throws
            // therefore skips the debugger call, and its exception leaves the method after
            // finalAction has run.
            filter?.Invoke(ex);
            if (filter is null)
                Debugger.BreakForUserUnhandledException(ex);
        }
        finally
        {
            finalAction?.Invoke();
        }
    }
    
    /// <summary>
    /// Passes an empty filter rather than null, so exceptions are dropped silently and the debugger
    /// branch is never taken.
    /// </summary>
    public static Task OverrideExceptionHandlerWithIgnoreAll(
        this Task self, 
        Action? finalAction = null)
    {
        static void ExceptionFilter(Exception ex)
        {
        }
        
        return self.OverrideExceptionHandler(ExceptionFilter, finalAction);
    }

    /// <summary>
    /// self is already in hand, so the lambda only returns it, and the work does not move to
    /// another thread. Run starts the lambda on DefaultFactory and unwraps it, so the result
    /// mirrors self. The exception is a token cancelled before the lambda starts: it cancels the
    /// result while self keeps running.
    /// </summary>
    public static Task AsBackgroundTask(this Task self, CancellationToken cancellationToken = default)
    {
        return Run(() => self, cancellationToken);
    }
    
    /// <summary>
    /// With T given explicitly, a lambda returning Task&lt;T&gt; binds to the
    /// Func&lt;Task&lt;TResult&gt;&gt; overload, so the result is unwrapped to Task&lt;T&gt;.
    /// </summary>
    public static Task<T> AsBackgroundTask<T>(this Task<T> self, CancellationToken cancellationToken = default)
    {
        return Run<T>(() => self, cancellationToken);
    }

    /// <summary>
    /// self.AsTask is passed as a method group and invoked inside the started task, so the
    /// ValueTask is converted there, once.
    /// </summary>
    public static Task AsBackgroundTask(this ValueTask self, CancellationToken cancellationToken = default)
    {
        return Run(self.AsTask, cancellationToken);
    }
    
    public static Task<T> AsBackgroundTask<T>(this ValueTask<T> self, CancellationToken cancellationToken = default)
    {
        return Run<T>(self.AsTask, cancellationToken);
    }

    /// <summary>
    /// A completed task holding default(T): null for reference types, zero for numeric types.
    /// </summary>
    public static Task<T> Default<T>()
    {
        return Task.FromResult<T>(default!);
    }
    
    /// <summary>
    /// Uses an already-cancelled token, because Task.FromCanceled rejects a token that is not
    /// cancelled.
    /// </summary>
    public static Task<T> Canceled<T>()
    {
        return Task.FromCanceled<T>(new CancellationToken(true));
    }
    
    /// <summary>
    /// ct must already be cancelled; otherwise Task.FromCanceled throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static Task<T> Canceled<T>(CancellationToken ct)
    {
        return Task.FromCanceled<T>(ct);
    }
    
    /// <summary>
    /// T is not used; the shared completed non-generic task is returned.
    /// </summary>
    public static Task Completed<T>() => Task.CompletedTask;
    
    /// <summary>
    /// The overloads in this group pass DefaultFactory to the factory overloads further down, and
    /// those without a token pass CancellationToken.None.
    /// </summary>
    public static Task Run(Action action)
    {
        return Run(DefaultFactory, action, CancellationToken.None);
    }
    
    public static Task Run(Action action, CancellationToken cancellationToken)
    {
        return Run(DefaultFactory, action, cancellationToken);
    }
    
    public static Task<T> Run<T>(Func<T> function)
    {
        return Run(DefaultFactory, function, CancellationToken.None);
    }
    
    public static Task<T> Run<T>(Func<T> function, CancellationToken cancellationToken)
    {
        return Run(DefaultFactory, function, cancellationToken);
    }
    
    /// <summary>
    /// The Func&lt;Task&gt; overloads end in StartNew plus Unwrap, so the returned task follows the
    /// inner task's completion, not just the moment the delegate returns.
    /// </summary>
    public static Task Run(Func<Task> function)
    {
        return Run(DefaultFactory, function, CancellationToken.None);
    }
    
    public static Task Run(Func<Task> function, CancellationToken cancellationToken)
    {
        return Run(DefaultFactory, function, cancellationToken);
    }

    /// <summary>
    /// options go to StartNew unchanged, so LongRunning or other creation flags apply only to the
    /// outer task that calls function.
    /// </summary>
    public static Task Run(Func<Task> function, TaskCreationOptions options, CancellationToken cancellationToken)
    {
        return Run(DefaultFactory, function, options, cancellationToken);
    }

    public static Task<TResult> Run<TResult>(Func<Task<TResult>> function)
    {
        return Run(DefaultFactory, function, CancellationToken.None);
    }

    public static Task<TResult> Run<TResult>(Func<Task<TResult>> function, CancellationToken cancellationToken)
    {
        return Run(DefaultFactory, function, cancellationToken);
    }

    /// <summary>
    /// The token goes to StartNew and is also passed into function. It can prevent a start that has
    /// not happened yet, and it can reach the work itself.
    /// </summary>
    public static Task<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> function)
    {
        return Run(DefaultFactory, function, CancellationToken.None);
    }

    public static Task<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> function,
        CancellationToken cancellationToken)
    {
        return Run(DefaultFactory, function, cancellationToken);
    }
    
    /// <summary>
    /// The RunThreadTask overloads use TaskCreationOptions.LongRunning, which asks the default
    /// scheduler for a dedicated thread instead of a thread-pool thread.
    /// </summary>
    public static Task RunThreadTask(Action action)
    {
        return RunThreadTask(DefaultFactory, action, CancellationToken.None);
    }

    public static Task RunThreadTask(Func<Task> function)
    {
        return RunThreadTask(DefaultFactory, function, CancellationToken.None);
    }

    public static Task RunThreadTask(Action action, CancellationToken cancellationToken)
    {
        return RunThreadTask(DefaultFactory, action, cancellationToken);
    }

    public static Task RunThreadTask(Func<Task> function,
        CancellationToken cancellationToken)
    {
        return RunThreadTask(DefaultFactory, function, cancellationToken);
    }
    
    /// <summary>
    /// Starts func with value and the token through HandleSafeFireAndForget and returns at once,
    /// discarding the task. Exceptions go to onException. With no handler, they are thrown again
    /// inside the discarded task, where nothing awaits them. The in modifiers only pass the handler
    /// and the flag by read-only reference; the helpers receive copies.
    /// </summary>
    public static void SafeFireAndForget<TValue>(
        Func<TValue, CancellationToken, Task> func, 
        TValue value,
        in Action<Exception>? onException = null,
        in bool useCapturedCtx = false,
        CancellationToken cancellationToken = default)
    {
        HandleSafeFireAndForget(DefaultFactory, func, value, useCapturedCtx, onException, cancellationToken);
    }
    
    /// <summary>
    /// Routes to HandleSafeFireAndForgetForSerial, which runs action synchronously inside the
    /// started task. There is no useCapturedCtx parameter because nothing is awaited.
    /// </summary>
    public static void SafeFireAndForget(
        Action action, 
        in Action<Exception>? onException = null,
        CancellationToken cancellationToken = default)
    {
        HandleSafeFireAndForgetForSerial(DefaultFactory, action, onException, cancellationToken);
    }
    
    public static void SafeFireAndForget(
        Func<CancellationToken, Task> func, 
        in Action<Exception>? onException = null,
        in bool useCapturedCtx = false,
        CancellationToken cancellationToken = default)
    {
        HandleSafeFireAndForget(DefaultFactory, func, useCapturedCtx, onException, cancellationToken);
    }

    /// <summary>
    /// TException narrows what is caught. An exception of another type fails the catch filter and
    /// faults the discarded task without ever reaching onException.
    /// </summary>
    public static void SafeFireAndForget<TValue, TException>(
        Func<TValue, CancellationToken, Task> func,
        TValue value,
        in Action<TException>? onException = null,
        in bool useCapturedCtx = false,
        CancellationToken cancellationToken = default)
        where TException : Exception =>
        HandleSafeFireAndForget(DefaultFactory, func, value, useCapturedCtx, onException, cancellationToken);
    
    public static void SafeFireAndForget<TException>(
        Func<CancellationToken, Task> func, 
        in Action<TException>? onException = null,
        in bool useCapturedCtx = false,
        CancellationToken cancellationToken = default) where TException : Exception
    {
        HandleSafeFireAndForget(DefaultFactory, func, useCapturedCtx, onException, cancellationToken);
    }

    /// <summary>
    /// Overloads without a token start with CancellationToken.None, so cancellation cannot prevent
    /// the start.
    /// </summary>
    public static void SafeFireAndForget<TValue>(
        Func<TValue, Task> func,
        TValue value,
        in Action<Exception>? onException = null,
        in bool useCapturedCtx = false) => 
        HandleSafeFireAndForget(DefaultFactory, func, value, useCapturedCtx, onException);
    
    public static void SafeFireAndForget(
        Func<Task> func, 
        in Action<Exception>? onException = null,
        in bool useCapturedCtx = false)
    {
        HandleSafeFireAndForget(DefaultFactory, func, useCapturedCtx, onException);
    }

    public static void SafeFireAndForget<TValue, TException>(
        Func<TValue, Task> func,
        TValue value,
        in Action<TException>? onException = null,
        in bool useCapturedCtx = false)
        where TException : Exception =>
        HandleSafeFireAndForget(DefaultFactory, func, value, useCapturedCtx, onException);
    
    public static void SafeFireAndForget<TException>(
        Func<Task> func, 
        in Action<TException>? onException = null,
        in bool useCapturedCtx = false) where TException : Exception
    {
        HandleSafeFireAndForget(DefaultFactory, func, useCapturedCtx, onException);
    }

    /// <summary>
    /// Runs on DefaultFactory, using the validation and timeout handling of the factory overloads.
    /// </summary>
    public static Task RunWithTimeout(Action action, int timeout, CancellationToken cancellationToken)
    {
        return RunWithTimeout(DefaultFactory, action, timeout, cancellationToken);
    }

    public static Task RunWithTimeout(Func<Task> function, int timeout, CancellationToken cancellationToken)
    {
        return RunWithTimeout(DefaultFactory, function, timeout, cancellationToken);
    }

    public static Task<TResult> RunWithTimeout<TResult>(Func<Task<TResult>> function, int timeout, CancellationToken cancellationToken)
    {
        return RunWithTimeout(DefaultFactory, function, timeout, cancellationToken);
    }

    /// <summary>
    /// Starts action on factory and returns a CancellationDisposable whose token is the task's
    /// cancellation token. Disposing it before the task begins keeps action from running; an action
    /// that is already running is not interrupted. The task itself is discarded, so the caller
    /// never observes an exception from action.
    /// </summary>
    public static IDisposable RunScheduled(
        TaskFactory factory, 
        Action action,
        TaskCreationOptions options = TaskCreationOptions.None)
    {
        var disposable = new CancellationDisposable();
        // The static wrapper receives action as object state, which avoids allocating a closure. A
        // null action fails the type test, so the wrapper throws ArgumentException inside the
        // discarded task.
        _ = factory.StartNew(SyncWrapper, action, disposable.Token, options, factory.Scheduler);
        return disposable;
        
        static void SyncWrapper(object? obj)
        {
            if (obj is not Action action)
                throw new ArgumentException($"Invalid Action type for thread task", nameof(action));
            action.Invoke();
        }
    }
    
    /// <summary>
    /// Same as the Action overload, but the wrapper returns function's task. StartNew then yields a
    /// Task&lt;Task&gt; that is not unwrapped, and both tasks are discarded.
    /// </summary>
    public static IDisposable RunScheduled(
        TaskFactory factory, 
        Func<Task> function,
        TaskCreationOptions options = TaskCreationOptions.None)
    {
        var disposable = new CancellationDisposable();
        _ = factory.StartNew(AsyncWrapper, function, disposable.Token, options, factory.Scheduler);
        return disposable;
        
        static Task AsyncWrapper(object? obj)
        {
            if (obj is not Func<Task> function)
                throw new ArgumentException($"Invalid Func<Task> type for thread task", nameof(function));
            return function.Invoke();
        }
    }
    
    /// <summary>
    /// The disposable's token is packed in a tuple together with function, so function receives the
    /// token. Disposing then both blocks a pending start and signals cancellation to running work
    /// that checks the token.
    /// </summary>
    public static IDisposable RunScheduled(
        TaskFactory factory, 
        Func<CancellationToken, Task> function,
        TaskCreationOptions options = TaskCreationOptions.None)
    {
        var disposable = new CancellationDisposable();
        var tuple = Tuple.Create(disposable.Token, function);
        _ = factory.StartNew(AsyncWrapper, tuple, disposable.Token, options, factory.Scheduler);
        return disposable;
        
        static Task AsyncWrapper(object? obj)
        {
            if (obj is not Tuple<CancellationToken, Func<CancellationToken, Task>> tuple)
                throw new ArgumentException($"Invalid tuple type for thread task", nameof(tuple));
            var (ct, function) = tuple;
            return function.Invoke(ct);
        }
    }
    
    /// <summary>
    /// State and action travel together in one Tuple so the wrapper can stay static; each call
    /// allocates that tuple.
    /// </summary>
    public static IDisposable RunScheduled<TState>(
        TaskFactory factory, 
        TState state,
        Action<TState> action,
        TaskCreationOptions options = TaskCreationOptions.None)
    {
        var disposable = new CancellationDisposable();
        var tuple = Tuple.Create(state, action);
        _ = factory.StartNew(SyncWrapper, tuple, disposable.Token, options, factory.Scheduler);
        return disposable;
        
        static void SyncWrapper(object? obj)
        {
            if (obj is not Tuple<TState, Action<TState>> tuple)
                throw new ArgumentException($"Invalid tuple type for thread task", nameof(tuple));
            var (state1, action1) = tuple;
            action1.Invoke(state1);
        }
    }
    
    public static IDisposable RunScheduled<TState>(
        TaskFactory factory, 
        TState state,
        Func<TState, Task> function,
        TaskCreationOptions options = TaskCreationOptions.None)
    {
        var disposable = new CancellationDisposable();
        var tuple = Tuple.Create(state, function);
        _ = factory.StartNew(AsyncWrapper, tuple, disposable.Token, options, factory.Scheduler);
        return disposable;
        
        static Task AsyncWrapper(object? obj)
        {
            if (obj is not Tuple<TState, Func<TState, Task>> tuple)
                throw new ArgumentException($"Invalid tuple type for thread task", nameof(tuple));
            var (state1, function1) = tuple;
            return function1.Invoke(state1);
        }
    }
    
    /// <summary>
    /// A three-item tuple carries state, the disposable's token and function, and the wrapper
    /// deconstructs them in that order.
    /// </summary>
    public static IDisposable RunScheduled<TState>(
        TaskFactory factory, 
        TState state,
        Func<TState, CancellationToken, Task> function,
        TaskCreationOptions options = TaskCreationOptions.None)
    {
        var disposable = new CancellationDisposable();
        var tuple = Tuple.Create(state, disposable.Token, function);
        _ = factory.StartNew(AsyncWrapper, tuple, disposable.Token, options, factory.Scheduler);
        return disposable;
        
        static Task AsyncWrapper(object? obj)
        {
            if (obj is not Tuple<TState, CancellationToken, Func<TState, CancellationToken, Task>> tuple)
                throw new ArgumentException($"Invalid tuple type for thread task", nameof(tuple));
            var (state1, ct, function1) = tuple;
            return function1.Invoke(state1, ct);
        }
    }
    
    /// <summary>
    /// The RunThreadTaskScheduled variants are RunScheduled with LongRunning. With an async
    /// delegate, only the part before its first await runs on the dedicated thread.
    /// </summary>
    public static IDisposable RunThreadTaskScheduled(
        TaskFactory factory, 
        Action action)
        => RunScheduled(factory, action, TaskCreationOptions.LongRunning);
    
    public static IDisposable RunThreadTaskScheduled(
        TaskFactory factory, 
        Func<Task> function)
        => RunScheduled(factory, function, TaskCreationOptions.LongRunning);
    
    public static IDisposable RunThreadTaskScheduled(
        TaskFactory factory, 
        Func<CancellationToken, Task> function)
        => RunScheduled(factory, function, TaskCreationOptions.LongRunning);
    
    public static IDisposable RunThreadTaskScheduled<TState>(
        TaskFactory factory, 
        TState state,
        Action<TState> action)
        => RunScheduled(factory, state, action, TaskCreationOptions.LongRunning);
    
    public static IDisposable RunThreadTaskScheduled<TState>(
        TaskFactory factory, 
        TState state,
        Func<TState, Task> function)
        => RunScheduled(factory, state, function, TaskCreationOptions.LongRunning);
    
    public static IDisposable RunThreadTaskScheduled<TState>(
        TaskFactory factory, 
        TState state,
        Func<TState, CancellationToken, Task> function)
        => RunScheduled(factory, state, function, TaskCreationOptions.LongRunning);
    
    /// <summary>
    /// Shortcuts that pass DefaultFactory to the RunThreadTaskScheduled overloads above.
    /// </summary>
    public static IDisposable RunThreadTaskScheduled(Action action)
        => RunThreadTaskScheduled(DefaultFactory, action);
    
    public static IDisposable RunThreadTaskScheduled(Func<Task> function)
        => RunThreadTaskScheduled(DefaultFactory, function);

    public static IDisposable RunThreadTaskScheduled(Func<CancellationToken, Task> function)
        => RunThreadTaskScheduled(DefaultFactory, function);

    public static IDisposable RunThreadTaskScheduled<TState>(TState state, Action<TState> action)
        => RunThreadTaskScheduled(DefaultFactory, state, action);

    public static IDisposable RunThreadTaskScheduled<TState>(TState state, Func<TState, Task> function)
        => RunThreadTaskScheduled(DefaultFactory, state, function);

    public static IDisposable RunThreadTaskScheduled<TState>(TState state, Func<TState, CancellationToken, Task> function)
        => RunThreadTaskScheduled(DefaultFactory, state, function);
    
    /// <summary>
    /// Null until SetMainThreadSynchronizationContextFrom stores a context.
    /// </summary>
    private static SynchronizationContext? mainThreadContext = null;
    
    /// <summary>
    /// Rx scheduler built from mainThreadContext right after the context is stored.
    /// </summary>
    private static IScheduler? mainThreadScheduler = null;
    
    /// <summary>
    /// CompareExchange stores the context only if none is stored yet. The first call wins, and any
    /// later call throws, even one passing the same context. The scheduler is then built from the
    /// stored field, which now holds the argument.
    /// </summary>
    public static void SetMainThreadSynchronizationContextFrom(SynchronizationContext synchronizationContext)
    {
        if (Interlocked.CompareExchange(ref mainThreadContext, synchronizationContext, null) is not null)
            throw new InvalidOperationException("Main thread synchronization context already set!");
        
        _ = Interlocked.Exchange(ref mainThreadScheduler, new SynchronizationContextScheduler(mainThreadContext));
    }
    
    /// <summary>
    /// Throws until SetMainThreadSynchronizationContextFrom has been called; test
    /// IsMainThreadContextSet first to avoid the exception.
    /// </summary>
    public static SynchronizationContext MainThreadContext
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => mainThreadContext ?? throw new InvalidOperationException("Main thread synchronization context is not set!");
    }

    /// <summary>
    /// Schedules Rx work through the main-thread context, and throws until that context has been
    /// set.
    /// </summary>
    public static IScheduler MainThreadScheduler
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => mainThreadScheduler ?? throw new InvalidOperationException("Main thread synchronization context is not set!");
    }
    
    public static bool IsMainThreadContextSet
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => mainThreadContext is not null;
    }
    
    /// <summary>
    /// Compares the current thread's SynchronizationContext to the stored one by reference. It
    /// throws when none is stored, and a thread whose SynchronizationContext.Current is null reads
    /// as false.
    /// </summary>
    public static bool IsCurrentThreadMain
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => SynchronizationContext.Current == MainThreadContext;
    }
    
    /// <summary>
    /// The factory overloads pass factory.Scheduler to StartNew explicitly. A TaskFactory created
    /// without a scheduler has a null Scheduler, and StartNew rejects a null scheduler with
    /// ArgumentNullException.
    /// </summary>
    public static Task Run(TaskFactory taskFactory, Action action)
    {
        return Run(taskFactory, action, CancellationToken.None);
    }
    
    public static Task Run(TaskFactory taskFactory, Action action, CancellationToken cancellationToken)
    {
        return taskFactory.StartNew(action, cancellationToken, TaskCreationOptions.None, taskFactory.Scheduler);
    }
    
    public static Task<T> Run<T>(TaskFactory factory, Func<T> function)
    {
        return Run(factory, function, CancellationToken.None);
    }
    
    /// <summary>
    /// The delegate is the task body itself, so the returned task completes with the delegate's
    /// return value or its exception.
    /// </summary>
    public static Task<T> Run<T>(TaskFactory factory, Func<T> function, CancellationToken cancellationToken)
    {
        return factory.StartNew(function, cancellationToken, TaskCreationOptions.None, factory.Scheduler);
    }
    
    public static Task Run(TaskFactory factory, Func<Task> function)
    {
        return Run(factory, function, CancellationToken.None);
    }
    
    public static Task Run(TaskFactory factory, Func<CancellationToken, Task> function)
    {
        return Run(factory, function, CancellationToken.None);
    }
    
    public static Task<TResult> Run<TResult>(TaskFactory factory, Func<CancellationToken, Task<TResult>> function)
    {
        return Run(factory, function, CancellationToken.None);
    }
    
    /// <summary>
    /// Unwrap makes the result wait for function's own task. Without it, the caller would see
    /// completion as soon as function returned its task.
    /// </summary>
    public static Task Run(TaskFactory factory, Func<Task> function, CancellationToken cancellationToken)
    {
        return factory.StartNew(function, cancellationToken, TaskCreationOptions.None, factory.Scheduler).Unwrap();
    }

    public static Task Run(TaskFactory factory, Func<Task> function, TaskCreationOptions options, CancellationToken cancellationToken)
    {
        return factory.StartNew(function, cancellationToken, options, factory.Scheduler).Unwrap();
    }
    
    /// <summary>
    /// The lambda captures cancellationToken, so function receives the same token that StartNew
    /// uses.
    /// </summary>
    public static Task Run(TaskFactory factory, Func<CancellationToken, Task> function, CancellationToken cancellationToken)
    {
        return factory.StartNew(() => function.Invoke(cancellationToken), cancellationToken, TaskCreationOptions.None, factory.Scheduler).Unwrap();
    }
    
    public static Task<TResult> Run<TResult>(TaskFactory factory, Func<CancellationToken, Task<TResult>> function, CancellationToken cancellationToken)
    {
        return factory.StartNew(() => function.Invoke(cancellationToken), cancellationToken, TaskCreationOptions.None, factory.Scheduler).Unwrap();
    }
    
    /// <summary>
    /// These state overloads capture state in a closure rather than using StartNew's object-state
    /// parameter.
    /// </summary>
    public static Task Run<TState>(TaskFactory factory, TState state, Func<TState, Task> function, CancellationToken cancellationToken)
    {
        return factory.StartNew(() => function.Invoke(state), cancellationToken, TaskCreationOptions.None, factory.Scheduler).Unwrap();
    }
    
    public static Task Run<TState>(TaskFactory factory, TState state, Func<TState, CancellationToken, Task> function, CancellationToken cancellationToken)
    {
        return factory.StartNew(() => function.Invoke(state, cancellationToken), cancellationToken, TaskCreationOptions.None, factory.Scheduler).Unwrap();
    }
    
    public static Task<TResult> Run<TResult, TState>(TaskFactory factory, TState state, Func<TState, Task<TResult>> function, CancellationToken cancellationToken)
    {
        return factory.StartNew(() => function.Invoke(state), cancellationToken, TaskCreationOptions.None, factory.Scheduler).Unwrap();
    }
    
    public static Task<TResult> Run<TResult, TState>(TaskFactory factory, TState state, Func<TState, CancellationToken, Task<TResult>> function, CancellationToken cancellationToken)
    {
        return factory.StartNew(() => function.Invoke(state, cancellationToken), cancellationToken, TaskCreationOptions.None, factory.Scheduler).Unwrap();
    }
    
    public static Task<TResult> Run<TResult>(TaskFactory factory, Func<Task<TResult>> function)
    {
        return Run(factory, function, CancellationToken.None);
    }
    
    public static Task<TResult> Run<TResult>(TaskFactory factory, Func<Task<TResult>> function, CancellationToken cancellationToken)
    {
        return factory.StartNew(function, cancellationToken, TaskCreationOptions.None, factory.Scheduler).Unwrap();
    }
    
    public static Task RunThreadTask(TaskFactory factory, Action action)
    {
        return RunThreadTask(factory, action, CancellationToken.None);
    }

    public static Task RunThreadTask(TaskFactory factory, Func<Task> function)
    {
        return RunThreadTask(factory, function, CancellationToken.None);
    }

    /// <summary>
    /// Same start as Run, but with LongRunning in place of TaskCreationOptions.None.
    /// </summary>
    public static Task RunThreadTask(TaskFactory factory, Action action, CancellationToken cancellationToken)
    {
        return factory.StartNew(action, cancellationToken, TaskCreationOptions.LongRunning, factory.Scheduler);
    }

    /// <summary>
    /// For a Func&lt;Task&gt;, the dedicated thread runs only the synchronous part before the first
    /// await, and Unwrap makes the result follow the inner task.
    /// </summary>
    public static Task RunThreadTask(TaskFactory factory, Func<Task> function,
        CancellationToken cancellationToken)
    {
        return factory.StartNew(function, cancellationToken, TaskCreationOptions.LongRunning, factory.Scheduler).Unwrap();
    }
    
    /// <summary>
    /// Same as the DefaultFactory SafeFireAndForget overloads, but the work starts on the given
    /// factory.
    /// </summary>
    public static void SafeFireAndForget<TValue>(TaskFactory factory, 
        Func<TValue, CancellationToken, Task> func, 
        TValue value,
        in Action<Exception>? onException = null,
        in bool useCapturedCtx = false,
        CancellationToken cancellationToken = default)
    {
        HandleSafeFireAndForget(factory, func, value, useCapturedCtx, onException, cancellationToken);
    }
    
    public static void SafeFireAndForget(
        TaskFactory factory, 
        Action action, 
        in Action<Exception>? onException = null,
        CancellationToken cancellationToken = default)
    {
        HandleSafeFireAndForgetForSerial(factory, action, onException, cancellationToken);
    }
    
    public static void SafeFireAndForget(TaskFactory factory, 
        Func<CancellationToken, Task> func, 
        in Action<Exception>? onException = null,
        in bool useCapturedCtx = false,
        CancellationToken cancellationToken = default)
    {
        HandleSafeFireAndForget(factory, func, useCapturedCtx, onException, cancellationToken);
    }

    public static void SafeFireAndForget<TValue, TException>(TaskFactory factory, 
        Func<TValue, CancellationToken, Task> func,
        TValue value,
        in Action<TException>? onException = null,
        in bool useCapturedCtx = false,
        CancellationToken cancellationToken = default)
        where TException : Exception =>
        HandleSafeFireAndForget(factory, func, value, useCapturedCtx, onException, cancellationToken);
    
    public static void SafeFireAndForget<TException>(TaskFactory factory, 
        Func<CancellationToken, Task> func, 
        in Action<TException>? onException = null,
        in bool useCapturedCtx = false,
        CancellationToken cancellationToken = default) where TException : Exception
    {
        HandleSafeFireAndForget(factory, func, useCapturedCtx, onException, cancellationToken);
    }

    public static void SafeFireAndForget<TValue>(TaskFactory factory, 
        Func<TValue, Task> func,
        TValue value,
        in Action<Exception>? onException = null,
        in bool useCapturedCtx = false) => 
        HandleSafeFireAndForget(factory, func, value, useCapturedCtx, onException);
    
    public static void SafeFireAndForget(TaskFactory factory, 
        Func<Task> func, 
        in Action<Exception>? onException = null,
        in bool useCapturedCtx = false)
    {
        HandleSafeFireAndForget(factory, func, useCapturedCtx, onException);
    }

    public static void SafeFireAndForget<TValue, TException>(
        TaskFactory factory,
        Func<TValue, Task> func,
        TValue value,
        in Action<TException>? onException = null,
        in bool useCapturedCtx = false)
        where TException : Exception => 
        HandleSafeFireAndForget(factory, func, value, useCapturedCtx, onException);
    
    public static void SafeFireAndForget<TException>(TaskFactory factory, 
        Func<Task> func, 
        in Action<TException>? onException = null,
        in bool useCapturedCtx = false) where TException : Exception
    {
        HandleSafeFireAndForget(factory, func, useCapturedCtx, onException);
    }

    /// <summary>
    /// Rejects a null action and any timeout of 0 or less, then links cancellationToken with a
    /// source that cancels after timeout milliseconds. The linked token goes only to StartNew, so
    /// it cancels the task only if the task has not started by then. Once action is running, it is
    /// not told of the timeout, and the await lasts until it ends. For example, if timeout is 500
    /// and the scheduler has not started action within 500 ms, the call ends cancelled without
    /// action having run.
    /// </summary>
    public static async Task RunWithTimeout(TaskFactory factory, Action action, int timeout, CancellationToken cancellationToken)
    {
        if (action is null)
        {
            throw new ArgumentNullException(nameof(action));
        }
        
        if (timeout <= 0)
        {
            throw new ArgumentException("Invalid timeout [" + timeout + "] for Timeout Task");
        }

        // The using declaration disposes the linked source when the method finishes, after the
        // awaited task has ended.
        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        cancellationTokenSource.CancelAfter(timeout);
        
        // If the token fires before the start, the awaited task is cancelled and the await throws
        // TaskCanceledException. A caller's token that is already cancelled leads to the same
        // outcome.
        await Run(factory, action, cancellationTokenSource.Token);
    }
    
    /// <summary>
    /// Same checks and timeout handling as the Action overload; the timeout reaches only StartNew,
    /// not function.
    /// </summary>
    public static async Task RunWithTimeout(TaskFactory factory, Func<Task> function, int timeout, CancellationToken cancellationToken)
    {
        if (function is null)
        {
            throw new ArgumentNullException(nameof(function));
        }
        
        if (timeout <= 0)
        {
            throw new ArgumentException("Invalid timeout [" + timeout + "] for Timeout Task");
        }

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        cancellationTokenSource.CancelAfter(timeout);
        
        await Run(factory, function, cancellationTokenSource.Token);
    }

    /// <summary>
    /// Same checks and timeout as the other overloads. The value of function's task is returned
    /// once that task completes.
    /// </summary>
    public static async Task<TResult> RunWithTimeout<TResult>(TaskFactory factory, Func<Task<TResult>> function,
        int timeout,
        CancellationToken cancellationToken)
    {
        if (function is null)
        {
            throw new ArgumentNullException(nameof(function));
        }
        
        if (timeout <= 0)
        {
            throw new ArgumentException("Invalid timeout [" + timeout + "] for Timeout Task");
        }

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        cancellationTokenSource.CancelAfter(timeout);
        
        return await Run(factory, function, cancellationTokenSource.Token);
    }
    
    /// <summary>
    /// Runs action synchronously as the body of a task started with cancellationToken, so a token
    /// cancelled before the start skips action entirely. Only exceptions of type TException are
    /// caught and passed to HandleException; any other type faults the discarded task.
    /// </summary>
    private static void HandleSafeFireAndForgetForSerial<TException>(
        TaskFactory factory,
        Action action,
        Action<TException>? onException,
        CancellationToken cancellationToken) where TException : Exception
    {
        // The local function closes over action and onException, and StartNew receives it as a
        // plain Action.
        _ = factory.StartNew(HandleSafeFireAndForget, cancellationToken, TaskCreationOptions.None, factory.Scheduler);
        
        void HandleSafeFireAndForget()
        {
            try
            {
                action.Invoke();
            }
            catch (Exception exception) when (exception is TException texception)
            {
                HandleException(texception, onException);
            }
        }
    }
    
    /// <summary>
    /// Same pattern, with value passed to action. In this signature the token comes before
    /// onException.
    /// </summary>
    private static void HandleSafeFireAndForgetForSerial<TValue, TException>(
        TaskFactory factory,
        Action<TValue> action,
        TValue value,
        CancellationToken cancellationToken,
        Action<TException>? onException)
        where TException : Exception
    {
        _ = factory.StartNew(HandleSafeFireAndForget, cancellationToken, TaskCreationOptions.None, factory.Scheduler);
        
        void HandleSafeFireAndForget()
        {
            try
            {
                action.Invoke(value);
            }
            catch (Exception exception) when (exception is TException texception)
            {
                HandleException(texception, onException);
            }
        }
    }
    
    /// <summary>
    /// Starts the async local function with CancellationToken.None. StartNew returns a
    /// Task&lt;Task&gt; that is neither unwrapped nor kept, so no caller sees an exception that
    /// escapes it.
    /// </summary>
    private static void HandleSafeFireAndForget<TValue, TException>(
        TaskFactory factory,
        Func<TValue, Task> func,
        TValue value,
        bool useCapturedCtx,
        Action<TException>? onException)
        where TException : Exception
    {
        _ = factory.StartNew(HandleSafeFireAndForget, CancellationToken.None, TaskCreationOptions.None, factory.Scheduler);
        
        async Task HandleSafeFireAndForget()
        {
            try
            {
                // useCapturedCtx decides whether the catch block, and with it onException, resumes
                // on the context captured inside the started task or on any thread.
                await func.Invoke(value).ConfigureAwait(useCapturedCtx);
            }
            catch (Exception exception) when (exception is TException texception)
            {
                HandleException(texception, onException);
            }
        }
    }
    
    private static void HandleSafeFireAndForget<TException>(
        TaskFactory factory,
        Func<Task> func,
        bool useCapturedCtx,
        Action<TException>? onException) where TException : Exception
    {
        _ = factory.StartNew(HandleSafeFireAndForget, CancellationToken.None, TaskCreationOptions.None, factory.Scheduler);
        
        async Task HandleSafeFireAndForget()
        {
            try
            {
                await func.Invoke().ConfigureAwait(useCapturedCtx);
            }
            catch (Exception exception) when (exception is TException texception)
            {
                HandleException(texception, onException);
            }
        }
    }
    
    /// <summary>
    /// The token is used twice: StartNew uses it to skip the start if it is already cancelled, and
    /// func receives it to stop its own work. An OperationCanceledException from func is caught
    /// only if it is a TException, which it is when TException is Exception.
    /// </summary>
    private static void HandleSafeFireAndForget<TValue, TException>(
        TaskFactory factory,
        Func<TValue, CancellationToken, Task> func,
        TValue value,
        bool useCapturedCtx,
        Action<TException>? onException,
        CancellationToken cancellationToken) where TException : Exception
    {
        _ = factory.StartNew(HandleSafeFireAndForget, cancellationToken, TaskCreationOptions.None, factory.Scheduler);
        
        async Task HandleSafeFireAndForget()
        {
            try
            {
                await func.Invoke(value, cancellationToken).ConfigureAwait(useCapturedCtx);
            }
            catch (Exception exception) when (exception is TException texception)
            {
                HandleException(texception, onException);
            }
        }
    }

    private static void HandleSafeFireAndForget<TException>(
        TaskFactory factory,
        Func<CancellationToken, Task> func,
        bool useCapturedCtx,
        Action<TException>? onException,
        CancellationToken cancellationToken) where TException : Exception
    {
        _ = factory.StartNew(HandleSafeFireAndForget, cancellationToken, TaskCreationOptions.None, factory.Scheduler);
        
        async Task HandleSafeFireAndForget()
        {
            try
            {
                await func.Invoke(cancellationToken).ConfigureAwait(useCapturedCtx);
            }
            catch (Exception exception) when (exception is TException texception)
            {
                HandleException(texception, onException);
            }
        }
    }
    
    /// <summary>
    /// With a handler, the exception goes to the handler and is not thrown again. Without one,
    /// throw sends it out of the catch that called this method, which faults the discarded task.
    /// </summary>
    private static void HandleException<TException>(in TException exception, in Action<TException>? onException) where TException : Exception
    {
        if (onException is not null)
            onException.Invoke(exception);
        else
            throw exception;
    }

    /// <summary>
    /// Each call creates a new SerialTaskQueue over taskFactory, separate from
    /// DefaultSerialTaskQueue.
    /// </summary>
    public static ITaskQueue CreateNewSerialTaskQueue(TaskFactory taskFactory) => new SerialTaskQueue(taskFactory);
    
    /// <summary>
    /// Built from DefaultFactory, so this field must stay below it. Every EnqueueAsync overload
    /// without a queue argument shares this one instance.
    /// </summary>
    public static readonly ITaskQueue DefaultSerialTaskQueue = new SerialTaskQueue(DefaultFactory);
    
    /// <summary>
    /// The queue overloads throw ArgumentNullException for a null queue before forwarding; they
    /// pass action and func on without checking them.
    /// </summary>
    public static Task EnqueueAsync(ITaskQueue queue, Action action, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(queue);
        return queue.EnqueueAsync(action, ct);
    }

    public static Task<T> EnqueueAsync<T>(ITaskQueue queue, Func<T> func, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(queue);
        return queue.EnqueueAsync(func, ct);
    }
    
    public static Task EnqueueAsync(ITaskQueue queue, Func<Task> func, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(queue);
        return queue.EnqueueAsync(func, ct );
    }

    public static Task<T> EnqueueAsync<T>(ITaskQueue queue, Func<Task<T>> func, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(queue);
        return queue.EnqueueAsync(func, ct);
    }
    
    /// <summary>
    /// These forward to DefaultSerialTaskQueue; the ones without a token use
    /// CancellationToken.None.
    /// </summary>
    public static Task EnqueueAsync(Action action, CancellationToken ct)
    {
        return EnqueueAsync(DefaultSerialTaskQueue, action, ct);
    }

    public static Task<T> EnqueueAsync<T>(Func<T> func, CancellationToken ct)
    {
        return EnqueueAsync(DefaultSerialTaskQueue, func, ct);
    }
    
    public static Task EnqueueAsync(Func<Task> func, CancellationToken ct)
    {
        return EnqueueAsync(DefaultSerialTaskQueue, func, ct);
    }

    public static Task<T> EnqueueAsync<T>(Func<Task<T>> func, CancellationToken ct)
    {
        return EnqueueAsync(DefaultSerialTaskQueue, func, ct);
    }
    
    public static Task EnqueueAsync(Action action)
    {
        return EnqueueAsync(DefaultSerialTaskQueue, action, CancellationToken.None);
    }

    public static Task<T> EnqueueAsync<T>(Func<T> func)
    {
        return EnqueueAsync(DefaultSerialTaskQueue, func, CancellationToken.None);
    }
    
    public static Task EnqueueAsync(Func<Task> func)
    {
        return EnqueueAsync(DefaultSerialTaskQueue, func, CancellationToken.None);
    }

    public static Task<T> EnqueueAsync<T>(Func<Task<T>> func)
    {
        return EnqueueAsync(DefaultSerialTaskQueue, func, CancellationToken.None);
    }
    
     /// <summary>
     /// Waits for both tasks and returns their values as a tuple in argument order. Reading Result
     /// does not block here, because the await of Task.WhenAll returns normally only once every
     /// task has run to completion. If any task faulted or was cancelled, the await throws first
     /// and no Result is read.
     /// </summary>
     public static async Task<(T0, T1)> WhenAll<T0, T1>(Task<T0> task0, Task<T1> task1)
    {
        await Task.WhenAll([task0, task1]).FreeContext();
        return (task0.Result, task1.Result);
    }

    /// <summary>
    /// The non-generic forms return Task.WhenAll directly, since there is no tuple to build.
    /// </summary>
    public static Task WhenAll(Task task0, Task task1) => Task.WhenAll([task0, task1]);

    /// <summary>
    /// Same pattern with three tasks: await all of them, then read each Result.
    /// </summary>
    public static async Task<(T0, T1, T2)> WhenAll<T0, T1, T2>(Task<T0> task0, Task<T1> task1, Task<T2> task2)
    {
        await Task.WhenAll([task0, task1, task2]).FreeContext();
        return (task0.Result, task1.Result, task2.Result);
    }

    public static Task WhenAll(Task task0, Task task1, Task task2) => Task.WhenAll([task0, task1, task2]);

    /// <summary>
    /// Four-task form; an exception from any task surfaces at the await, before any Result is read.
    /// </summary>
    public static async Task<(T0, T1, T2, T3)> WhenAll<T0, T1, T2, T3>(Task<T0> task0, Task<T1> task1, Task<T2> task2, Task<T3> task3)
    {
        await Task.WhenAll([task0, task1, task2, task3]).FreeContext();
        return (task0.Result, task1.Result, task2.Result, task3.Result);
    }

    public static Task WhenAll(Task task0, Task task1, Task task2, Task task3) => Task.WhenAll([task0, task1, task2, task3]);

    public static async Task<(T0, T1, T2, T3, T4)> WhenAll<T0, T1, T2, T3, T4>(Task<T0> task0, Task<T1> task1, Task<T2> task2, Task<T3> task3, Task<T4> task4)
    {
        await Task.WhenAll([task0, task1, task2, task3, task4]).FreeContext();
        return (task0.Result, task1.Result, task2.Result, task3.Result, task4.Result);
    }
    
    public static Task WhenAll(Task task0, Task task1, Task task2, Task task3, Task task4) => Task.WhenAll([task0, task1, task2, task3, task4]);

    public static async Task<(T0, T1, T2, T3, T4, T5)> WhenAll<T0, T1, T2, T3, T4, T5>(Task<T0> task0, Task<T1> task1, Task<T2> task2, Task<T3> task3, Task<T4> task4, Task<T5> task5)
    {
        await Task.WhenAll([task0, task1, task2, task3, task4, task5]).FreeContext();
        return (task0.Result, task1.Result, task2.Result, task3.Result, task4.Result, task5.Result);
    }
    
    public static Task WhenAll(Task task0, Task task1, Task task2, Task task3, Task task4, Task task5) => Task.WhenAll([task0, task1, task2, task3, task4, task5]);

    /// <summary>
    /// Seven-task form, the largest arity offered here; more tasks need Task.WhenAll over a
    /// collection.
    /// </summary>
    public static async Task<(T0, T1, T2, T3, T4, T5, T6)> WhenAll<T0, T1, T2, T3, T4, T5, T6>(Task<T0> task0, Task<T1> task1, Task<T2> task2, Task<T3> task3, Task<T4> task4, Task<T5> task5, Task<T6> task6)
    {
        await Task.WhenAll([task0, task1, task2, task3, task4, task5, task6]).FreeContext();
        return (task0.Result, task1.Result, task2.Result, task3.Result, task4.Result, task5.Result, task6.Result);
    }
    
    public static Task WhenAll(Task task0, Task task1, Task task2, Task task3, Task task4, Task task5, Task task6) => Task.WhenAll([task0, task1, task2, task3, task4, task5, task6]);

}
