/*
 * Splits a ReadOnlyMemory into consecutive fixed-size packets for foreach. The packetizer is its
 * own enumerator: each MoveNext moves a start..end window forward, and Current wraps that slice
 * with a running index in a ReadOnlyMemoryPacket.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Common.Buffers;


[StructLayout(LayoutKind.Auto)]
public readonly struct ReadOnlyMemoryPacket<T>
{
  public readonly ReadOnlyMemory<T> Data;
  public readonly int Index;

  public int Size
    => Data.Length;

  public ReadOnlySpan<T> Span
    => Data.Span;

  public ReadOnlyMemoryPacket()
  {
    Data = ReadOnlyMemory<T>.Empty;
    Index = 0;
  }

  internal ReadOnlyMemoryPacket(ReadOnlyMemory<T> data, int index)
  {
    Data = data;
    Index = index;
  }

  public static implicit operator ReadOnlyMemory<T>(ReadOnlyMemoryPacket<T> self)
    => self.Data;
}


[StructLayout(LayoutKind.Auto)]
public struct ReadOnlyMemoryPacketizer<T>
{
  private readonly ReadOnlyMemory<T> memory;

  private readonly int packetSize;

  private int start;

  private int end;

  private int currentIndex;

  /// <summary>
  /// Ceiling of Length over packetSize: 10 items in packets of 4 give 2 + 1 = 3; packetSize is a
  /// divisor here.
  /// </summary>
  public readonly int Count
    => (memory.Length / packetSize) + ((memory.Length % packetSize) > 0 ? 1 : 0);

  public ReadOnlyMemoryPacketizer(
      ReadOnlyMemory<T> memory,
      int packetSize)
  {
    start = 0;
    end = 0;
    currentIndex = 0;
    this.memory = memory;
    this.packetSize = packetSize;
  }

  /// <summary>
  /// Returns a copy, so foreach advances the copy and leaves this instance at its starting
  /// position.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public readonly ReadOnlyMemoryPacketizer<T> GetEnumerator()
      => this;

  /// <summary>
  /// Index counts from 1: with 10 items and size 4, the calls yield 0..4 (index 1), 4..8 (2), 8..10
  /// (3), then false.
  /// </summary>
  public bool MoveNext()
  {
    var i = end;
    var memSize = memory.Length;
    if (i < memSize)
    {
      var available = memSize - i;

      start = i;

      // Proceed to the next packet
      if (available >= packetSize)
      {
        end = i + packetSize;
      }
      else
      {
        end = i + available;
      }

      ++currentIndex;
      return true;
    }

    return false;
  }

  public readonly ReadOnlyMemoryPacket<T> Current
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    get => new(memory[start..end], currentIndex);
  }
}
