using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// Object Pool for <see cref="BluegigaPacket"/> instances to reduce Garbage Collector pressure.
/// Uses a <see cref="ConcurrentBag{T}"/>.
/// </summary>
internal sealed class BluegigaPacketObjectPool
{
    /// <summary>
    /// Initializes a new pool that keeps at most <paramref name="maxCapacity"/> packets.
    /// </summary>
    public BluegigaPacketObjectPool(int maxCapacity = 1024)
    {
        // Zero or a negative value makes Return keep nothing, so every Get allocates.
        m_maxCapacity = maxCapacity;
    }

    /// <summary>
    /// Retrieves a <see cref="BluegigaPacket"/> from the pool.
    /// If the pool is empty, a new instance is created synchronously.
    /// </summary>
    /// <returns>A ready-to-use <see cref="BluegigaPacket"/>.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public BluegigaPacket Get()
    {
        // TryTake favours items added by the same thread, which keeps reuse mostly local to each
        // thread.
        return m_items.TryTake(out var item) ? item : new BluegigaPacket(ReadOnlyMemory<byte>.Empty);
    }

    /// <summary>
    /// Returns a <see cref="BluegigaPacket"/> to the pool for reuse.
    /// </summary>
    /// <param name="obj">The packet to return.</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Return(BluegigaPacket obj)
    {
        // Count and Add are separate steps, so concurrent returns can push the bag slightly past
        // the cap. Packets that are not empty are dropped for the collector; a kept one loses the
        // outcome of its last use.
        if (isEmpty(obj) && m_items.Count < m_maxCapacity)
        {
            obj.Reset();
            m_items.Add(obj);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool isEmpty(BluegigaPacket obj) => obj.IsEmpty;

    #region Fields

    private readonly int m_maxCapacity;
    private readonly ConcurrentBag<BluegigaPacket> m_items = new ConcurrentBag<BluegigaPacket>();

    #endregion
}
