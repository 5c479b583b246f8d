/*
 * Gives disposables two extras: helpers that pass one to a container or callback and return the
 * same instance, and reference counting. The counts live in weak side tables keyed by the object,
 * so the disposable's own class is unchanged. Retain adds a reference and Release removes one,
 * disposing when the count reaches zero. IDisposable and IAsyncDisposable counts sit in separate
 * tables, so an object retained through one interface is not counted by the other's Release.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DORNEVAN.Common;

/// <summary>
/// IDisposable extension
/// </summary>
public static class DisposableExtensions
{
    /// <summary>
    /// Each table has its own gate so that lookup, decrement, zero check and removal happen as one
    /// step; otherwise two racing Release calls could both see zero, or neither could.
    /// </summary>
    static readonly object refCountsGate = new();
    static readonly object asyncRefCountsGate = new();

    /// <summary>
    /// ConditionalWeakTable holds its keys weakly, so a counted object that is never released can
    /// still be collected along with its counter.
    /// </summary>
    static readonly ConditionalWeakTable<IDisposable,
        ReferenceCounter> refCounts = new();
    static readonly ConditionalWeakTable<IAsyncDisposable,
        ReferenceCounter> asyncRefCounts = new();

    /// <summary>
    /// Adding to the container and returning the same instance lets creation and registration sit
    /// in one expression.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T DisposeWith<T>(
        this T disposable,
        ICollection<IDisposable> container)
        where T : IDisposable
    {
        container.Add(disposable);
        return disposable;
    }

    /// <summary>
    /// Same chaining as DisposeWith, but the registration is any callback, such as a method group
    /// that stores the disposable.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T DisposeWithin<T>(
        this T disposable,
        Action<IDisposable> postProcess)
        where T : IDisposable
    {
        postProcess(disposable);
        return disposable;
    }

    /// <summary>
    /// Normal disposable can be Reference Counted.
    /// For Each Retain() -> ReferenceCount++
    ///     Release() -> ReferenceCount--.
    ///
    /// If ReferenceCount is 0, disposable it.
    /// If you not invoke Retain() ReferenceCount == 0.
    /// If ReferenceCount = 10 but Release() called 20 times,
    /// then disposable it, and not throw Exception.
    ///
    /// Retain() then call two Release(),
    /// that object `ReferenceCount = 0` and disposable it.
    /// </summary>
    /// <param name="disposable">Reference counted disposable</param>
    public static void Retain(
        this IDisposable disposable)
    {
        lock (refCountsGate)
        {
            var reference = refCounts.GetOrCreateValue(disposable);
            reference.AddReference();
        }
    }

    public static void Retain(
        this IAsyncDisposable disposable)
    {
        lock (asyncRefCountsGate)
        {
            var reference = asyncRefCounts.GetOrCreateValue(disposable);
            reference.AddReference();
        }
    }

    public static void Release(
        this IDisposable disposable)
    {
        lock (refCountsGate)
        {
            // With two Retain calls the count is 2. The first Release brings it to 1 and nothing
            // is disposed. The second brings it to 0, removes the entry and calls Dispose.
            var reference = refCounts.GetOrCreateValue(disposable);
            if (reference.References > 0)
            {
                reference.RemoveReference();

                if (reference.References == 0)
                {
                    refCounts.Remove(disposable);
                    disposable.Dispose();
                    return;
                }
            }
            else
            {
                // The object has no recorded references, so it is disposed at once.
                disposable.Dispose();
            }
        }
    }

    public static ValueTask ReleaseAsync(
        this IAsyncDisposable disposable)
    {
        lock (asyncRefCountsGate)
        {
            var reference = asyncRefCounts.GetOrCreateValue(disposable);
            if (reference.References > 0)
            {
                reference.RemoveReference();

                if (reference.References == 0)
                {
                    asyncRefCounts.Remove(disposable);
                    // The ValueTask is returned without being awaited, since a lock cannot contain
                    // an await. Asynchronous disposal may continue after the gate is released.
                    return disposable.DisposeAsync();
                }

                return ValueTask.CompletedTask;
            }

            return disposable.DisposeAsync();
        }
    }
}
