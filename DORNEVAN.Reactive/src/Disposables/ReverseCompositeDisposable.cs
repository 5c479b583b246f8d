using System.Collections;

namespace DORNEVAN.Reactive.Disposables;

/// <summary>
/// Like CompositeDisposable, but Clear and Dispose release the items last-added first, so a
/// subscription goes before whatever it was built on.
/// </summary>
public sealed class ReverseCompositeDisposable : ICollection<IDisposable>, IDisposable
{
    private readonly List<IDisposable> disposables = new();
    private readonly Lock gate = new();

    public bool IsDisposed { get; private set; }

    public int Count
    {
        get { lock (gate) return disposables.Count; }
    }

    public bool IsReadOnly => false;

    /// <summary>
    /// After Dispose an added item is disposed at once.
    /// </summary>
    public void Add(IDisposable item)
    {
        ArgumentNullException.ThrowIfNull(item);
        lock (gate)
        {
            if (!IsDisposed)
            {
                disposables.Add(item);
                return;
            }
        }

        item.Dispose();
    }

    /// <summary>
    /// A removed item is disposed, as CompositeDisposable does.
    /// </summary>
    public bool Remove(IDisposable item)
    {
        bool removed;
        lock (gate) removed = disposables.Remove(item);
        if (removed) item.Dispose();
        return removed;
    }

    public void Clear() => DisposeInReverse(TakeAll());

    public void Dispose()
    {
        lock (gate)
        {
            if (IsDisposed) return;
            IsDisposed = true;
        }

        DisposeInReverse(TakeAll());
    }

    public bool Contains(IDisposable item)
    {
        lock (gate) return disposables.Contains(item);
    }

    public void CopyTo(IDisposable[] array, int arrayIndex)
    {
        lock (gate) disposables.CopyTo(array, arrayIndex);
    }

    public IEnumerator<IDisposable> GetEnumerator()
    {
        lock (gate) return disposables.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private IDisposable[] TakeAll()
    {
        lock (gate)
        {
            var items = disposables.ToArray();
            disposables.Clear();
            return items;
        }
    }

    private static void DisposeInReverse(IDisposable[] items)
    {
        for (var i = items.Length - 1; i >= 0; i--)
        {
            items[i].Dispose();
        }
    }
}
