/*
 * An allocator delegate for MemoryOwner buffers of a given length, obtained per element type from
 * a provider.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.HighPerformance.Buffers;

namespace DORNEVAN.Common.Buffers;

public delegate MemoryOwner<T> MemoryAllocator<T>(int length);

public interface IMemoryAllocatorProvider
{
  MemoryAllocator<T> Get<T>();
}
