/*
 * Two singleton providers hand out a MemoryAllocator for any element type, one built from the
 * shared ArrayPool and the other from the shared MemoryPool, so callers can choose the pooling
 * source.
 */
using System.Buffers;

namespace DORNEVAN.Common.Buffers;

public sealed class ArrayPoolMemoryAllocatorProvider : IMemoryAllocatorProvider, ISingleton<ArrayPoolMemoryAllocatorProvider>
{
    public static ArrayPoolMemoryAllocatorProvider Instance { get; } = new();
    
    public MemoryAllocator<T> Get<T>() => ArrayPool<T>.Shared.ToAllocator();
}

public sealed class MemoryPoolMemoryAllocatorProvider : IMemoryAllocatorProvider, ISingleton<MemoryPoolMemoryAllocatorProvider>
{
    public static MemoryPoolMemoryAllocatorProvider Instance { get; } = new();
    
    public MemoryAllocator<T> Get<T>() => MemoryPool<T>.Shared.ToAllocator();
}
