using System.Buffers;
using CommunityToolkit.HighPerformance.Buffers;

namespace DORNEVAN.Common.Buffers;

public static class PoolExtensions
{
    /// <summary>
    /// Each call rents from the pool an owner of exactly the requested length.
    /// </summary>
    public static MemoryAllocator<T> ToAllocator<T>(this ArrayPool<T> pool) => length => MemoryOwner<T>.Allocate(length, pool);

    /// <summary>
    /// MemoryOwner rents only from an array pool; the shared memory pool is backed by
    /// ArrayPool&lt;T&gt;.Shared, so the allocator rents from that.
    /// </summary>
    public static MemoryAllocator<T> ToAllocator<T>(this MemoryPool<T> pool) => ArrayPool<T>.Shared.ToAllocator();
}
