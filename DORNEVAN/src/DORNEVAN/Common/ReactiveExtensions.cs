/*
 * Helper operators for System.Reactive: connecting a connectable source while storing its
 * connection, mapping values through async work, running async work per element, and exposing a
 * Channel<T> as an observable. The async variants differ in concurrency. Switch drops the pending
 * call when a new value arrives, Concat runs calls one at a time in order, and SelectMany lets
 * calls overlap. When no handler is passed, the empty DefaultExceptionHandler receives errors and
 * ignores them.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using DORNEVAN.Common.Threading;

namespace DORNEVAN.Common;

public static class ReactiveExtensions
{
    /// <summary>
    /// Connects at once and adds the connection to container, so disposing the container's items
    /// disconnects the source. Returns the same observable for chaining.
    /// </summary>
    public static IObservable<T> Connect<T>(this IConnectableObservable<T> observable, System.Collections.Generic.ICollection<IDisposable> container)
    {
        container.Add(observable.Connect());
        return observable;
    }

    public static IObservable<TResult> SelectAsync<TSource, TResult>(
        this IObservable<TSource> self, Func<TSource, CancellationToken, Task<TResult>> func)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        // Each value starts a FromAsync call. Switch unsubscribes from the previous inner call,
        // which cancels its token, so only the latest value's result is emitted.
        return self.Select(src => Observable.FromAsync(ct => func(src, ct)))
            .Switch();
    }

    public static IObservable<bool> SelectInverted(this IObservable<bool> self)
    {
        return self.Select(value => !value);
    }

    public static IDisposable SubscribeAsync<TSource>(this IObservable<TSource> self,
        Func<CancellationToken, Task> asyncAction)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        // Source values themselves are ignored. Each one queues one run of asyncAction, and Concat
        // waits for the previous run before starting the next.
        return self.Select(e => Observable.FromAsync(asyncAction)).Concat().Subscribe();
    }

    public static void SubscribeAsync<TSource>(this IObservable<TSource> self,
        Func<CancellationToken, Task> asyncAction, CancellationToken ct)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        // Subscribe(ct) disposes the subscription when ct is cancelled. No disposable is returned.
        self.Select(e => Observable.FromAsync(asyncAction)).Concat().Subscribe(ct);
    }

    public static IDisposable SubscribeAsync<TSource>(this IObservable<TSource> self,
        Func<TSource, Task> asyncAction, Action<Exception> handler=null)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }
        // SelectMany starts asyncAction for each value without waiting for earlier ones, so runs
        // can overlap and finish out of order.
        return self.SelectMany(async t =>
        {
            await asyncAction(t);
            return Unit.Default;
        }).Subscribe(DefaultEmptySubscription<Unit>, handler ?? DefaultExceptionHandler);
    }

    private static void DefaultExceptionHandler(Exception ex)
    {
    }

    private static void DefaultEmptySubscription<T>(T value)
    {
    }

    public static IDisposable SubscribeAsync<TSource>(this IObservable<TSource> self,
        Func<TSource, CancellationToken, Task> asyncAction, Action<Exception> handler=null)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }
        // This SelectMany overload passes a token that is cancelled on disposal. ContinueWith
        // turns any outcome into Unit, so a faulted or cancelled task never reaches the handler.
        // Only source errors or synchronous throws from asyncAction do.
        return self.SelectMany((t, ct) =>
        {
            return asyncAction(t, ct).ContinueWith(a => Unit.Default);
        }).Subscribe(DefaultEmptySubscription<Unit>, handler ?? DefaultExceptionHandler);
    }

    /// <summary>
    /// Convert a .NET Channel to an Observable
    /// </summary>
    /// <param name="self">Channel to convert into an observable</param>
    public static IObservable<T> ToObservable<T>(this Channel<T> self)
    {
        // Each subscription starts its own reader loop, so several subscribers to one channel
        // compete for its items.
        return Observable.Create<T>(obs =>
        {
            var cancel = new CancellationDisposable();

            // retain the cancellation and channel so we can dispose them later
            var tuple = Tuple.Create(cancel, self, obs);

            // The loop gets the tuple as state, plus the token that is cancelled when the
            // subscription is disposed.
            TaskEx.Run(TaskEx.DefaultFactory, tuple, async state =>
            {
                var (cancel, chan, obs) = state;
                try
                {
                    var reader = chan.Reader;
                    // Ends on cancellation, or when the channel is completed and drained.
                    while (!cancel.Token.IsCancellationRequested)
                    {
                        if (await reader.WaitToReadAsync(cancel.Token))
                        {
                            var nextValue = await reader.ReadAsync(cancel.Token);
                            obs.OnNext(nextValue);
                        }
                        else
                        {
                            // WaitToReadAsync returns false once the channel is completed and
                            // emptied; the observer is completed then.
                            obs.OnCompleted();
                            break;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Other exceptions go to OnError, including an error the channel was completed
                    // with, which WaitToReadAsync rethrows.
                    obs.OnError(ex);
                }
            }, cancel.Token);

            // On disposal the observer is completed first, then the CancellationDisposable cancels
            // the reader loop.
            return Disposable.Create(tuple, state =>
            {
                var (cancel, _, obs) = state;
                obs.OnCompleted();
                cancel.Dispose();
            });
        });
    }
}
