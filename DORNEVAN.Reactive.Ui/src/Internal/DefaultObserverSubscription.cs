/*
 * Pairs an observer with the shared list it is registered in, forwarding OnNext, OnError and
 * OnCompleted to it and removing itself from that list when disposed.
 */
using System;
using System.Collections.Generic;

namespace DORNEVAN.Reactive.Ui.Internal;

internal class DefaultObserverSubscription<T> : IObserver<T>, IDisposable
{
    private readonly List<DefaultObserverSubscription<T>>? subscriptions;
    private readonly IObserver<T> observer;
    private bool isDisposed;

    public DefaultObserverSubscription(List<DefaultObserverSubscription<T>>? subscriptions, IObserver<T> observer)
    {
        // A null list is rejected despite the nullable type, and this is what makes the
        // null-forgiving access in Dispose hold.
        this.subscriptions = subscriptions ?? throw new ArgumentNullException(nameof(subscriptions));
        this.observer = observer ?? throw new ArgumentNullException(nameof(observer));
    }

    public void Dispose()
    {
        // Repeated Dispose calls return here, so Remove runs at most once per instance.
        if (isDisposed) return;
        subscriptions!.Remove(this);
        isDisposed = true;
    }
    
    public void OnCompleted() => observer.OnCompleted();
    public void OnError(Exception error) => observer.OnError(error);
    public void OnNext(T value) => observer.OnNext(value);
}
