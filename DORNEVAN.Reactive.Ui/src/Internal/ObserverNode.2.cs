using System;
using System.Threading;

namespace DORNEVAN.Reactive.Ui.Internal;

/// <summary>
/// Represents a node in the doubly linked list of subscribed observers for <see cref="IObserverLinkedList{T}"/>.
/// It also implements IDisposable so that it can be used as a subscription token.
/// </summary>
internal sealed class ObserverNode<T> : IObserver<T>, IDisposable
{
    private readonly IObserver<T> observer;

    // when disposed, this is null to allow GC but we don't want to throw
    // NullReferenceExceptions on possible follow-up calls to Dispose.
    private IObserverLinkedList<T>? list;
            
    public ObserverNode<T>? Previous { get; set; }
    public ObserverNode<T>? Next { get; set; }
            
    public ObserverNode(IObserverLinkedList<T>? list, IObserver<T> observer)
    {
        this.list = list;
        this.observer = observer;
    }
                    
    public void OnNext(T value) => observer.OnNext(value);
    public void OnError(Exception error) => observer.OnError(error);
    public void OnCompleted() => observer.OnCompleted();
                    
    /// <summary>
    /// The atomic exchange makes sure only one concurrent Dispose call unlinks the node; later
    /// calls see null and do nothing.
    /// </summary>
    public void Dispose()
    {
        var currentList = Interlocked.Exchange(ref list, null);
        if (currentList is not null)
        {
            currentList.UnsubscribeNode(this);
            // The local is cleared so the list reference is not kept alive by this frame.
            currentList = null;
        }
    }
}
