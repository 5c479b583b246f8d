/*
 * Collects disposables under one lock and disposes them in insertion order on Clear or on the
 * first Dispose call.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace DORNEVAN.Common;

public sealed class DisposablesContainer : IDisposable
{
    private readonly object gate;
    private readonly List<IDisposable> disposablesArray;
    private volatile int disposed;

    internal DisposablesContainer()
    {
        gate = new object();
        disposablesArray = new List<IDisposable>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Add<T>(T disposable) where T : IDisposable
    {
        lock (gate)
            disposablesArray.Add(disposable);
    }

    public void Clear()
    {
        void InternalClear()
        {
            lock (gate)
            {
                Span<IDisposable> span = CollectionsMarshal.AsSpan(disposablesArray);
                for (int i = 0; i < disposablesArray.Count; i++)
                    span[i].Dispose();

                disposablesArray.Clear();
            }
        }

        // Unlocked fast path for an empty list; an item being added concurrently can be left for
        // the next Clear.
        if (disposablesArray.Count == 0)
            return;

        InternalClear();
    }

    public void Dispose()
    {
        // Only the first call reaches Clear; later calls see a count above one and return.
        if (Interlocked.Increment(ref disposed) > 1)
            return;

        Clear();
    }
}
