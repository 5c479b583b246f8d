/*
 * Wraps one subscriber as a doubly linked node that forwards each notification to it unchanged
 * and, when disposed, asks its owning list to remove it. This class never sets the Previous and
 * Next links itself.
 */
using System.Threading;

namespace DORNEVAN.Reactive.Ui.Internal;

internal sealed class ObserverNode<T> : IObserver<T>, IDisposable
{
    private readonly IObserver<T> observer;
    private   IObserverLinkedList<T>? list;

    public ObserverNode<T>? Previous
    {
        get;
        set;
    }

    public ObserverNode<T>? Next
    {
        get;
        set;
    }

    public ObserverNode(IObserverLinkedList<T> list, IObserver<T> observer)
    {
        this.list = list;
        this.observer = observer;
    }

    public void OnNext(T value)
    {
        observer.OnNext(value);
    }

    public void OnError(Exception error)
    {
        observer.OnError(error);
    }

    public void OnCompleted()
    {
        observer.OnCompleted();
    }

    public void Dispose()
    {
        // Exchange lets only the first Dispose, even among racing threads, reach UnsubscribeNode.
        var l = Interlocked.Exchange(ref list, null);
        if (l != null)
        {
            l.UnsubscribeNode(this);
            l = null;
        }
    }
}
