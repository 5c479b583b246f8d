using System;
using System.Buffers;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CommunityToolkit.HighPerformance;
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;

namespace DORNEVAN.Transport;

/// <summary>
/// Represents an immutable series of bytes that stores the data from a request/response session data instead of a single transaction
/// </summary>
[StructLayout(LayoutKind.Auto)]
public readonly struct DeviceData : IEquatable<DeviceData>
{
    /// <summary>
    /// Never null for a constructed instance; default(DeviceData) holds null, and most members
    /// then throw.
    /// </summary>
    private readonly byte[] bytes;

    /// <summary>
    /// Gets the DJB2 hashcode value for this response
    /// </summary>
    public int Hash => bytes.GetDjb2HashCode<byte>();

    /// <summary>
    /// Gets the CRC16 checksum for this response
    /// </summary>
    public ushort CRC => bytes.Length > 0 ? Crc.CRC16(bytes) : (ushort)0;

    /// <summary>
    /// Gets the hex string representation of this response
    /// </summary>
    public string Hex => bytes.Length > 0 ? Convert.ToHexString(bytes) : string.Empty;

    /// <summary>
    /// Gets the how many bytes written in this response instance
    /// </summary>
    public int Length { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => bytes.Length; }

    /// <summary>
    /// Gets a value indicating whether if this response instance is an empty byte set
    /// </summary>
    public bool IsEmpty { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => Length == 0; }

    /// <summary>
    /// Shared zero-length instance; Hex returns "" and CRC returns 0 for it.
    /// </summary>
    public static DeviceData EmptyResponse { get; } = new(Array.Empty<byte>());

    /// <summary>
    /// Creates a new <see cref="DeviceData"/> with the specified <see cref="System.Array"/> of bytes that represents the series of the device response data for a specific request/response session
    /// </summary>
    /// <param name="bytes">The <see cref="System.Array"/> of byte representing the type-neutral and logic gate-neutral responses, instead of a single transaction for a certain command</param>
    /// <exception cref="ArgumentNullException">Occurs when the provided <see cref="System.Array"/> of bytes is null or an exception</exception>
    public DeviceData(byte[] bytes) => this.bytes = bytes ?? throw new ArgumentNullException(nameof(bytes));

    /// <summary>
    /// Creates a new <see cref="DeviceData"/> from a copy of the specified memory region
    /// </summary>
    public DeviceData(ReadOnlyMemory<byte> bytes) => this.bytes = bytes.ToArray();

    /// <summary>
    /// Gets the byte with the specified index value
    /// </summary>
    public byte this[int index] { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => bytes[index]; }

    /// <summary>
    /// Equality compares contents byte by byte, so two distinct arrays with equal bytes count as
    /// equal.
    /// </summary>
    public static bool operator ==(DeviceData left, DeviceData right) => left.Equals(right);

    public static bool operator !=(DeviceData left, DeviceData right) => !(left == right);

    /// <summary>
    /// Compares this current <see cref="DeviceData"/> instance with a <paramref name="other"/> instance if they are currently equal or not
    /// </summary>
    /// <param name="other">The other responses to be compared from</param>
    /// <returns>Returns <c>true</c> if the two responses are equal; otherwise <c>false</c></returns>
    /// <inheritdoc cref="DORNEVAN.Common.Result.Equals(DORNEVAN.Common.Result)"/>
    public bool Equals(DeviceData other) => bytes.AsSpan().SequenceEqual(other.bytes);

    /// <summary>
    /// Compares this current <see cref="DeviceData"/> instance with an arbitrary <paramref name="obj"/> instance if they are currently equal or not
    /// </summary>
    /// <param name="obj">The other objects, boxed in an <see cref="System.Object"/> instance, to be compared from</param>
    /// <returns>Returns <c>true</c> if the two objects are equal; otherwise <c>false</c></returns>
    /// <inheritdoc cref="DORNEVAN.Common.Result.Equals(object?)"/>
    public override bool Equals(object obj) => obj is DeviceData other && this.Equals(other);

    /// <summary>
    /// Returns the HashCode value generated from the content of this response instance
    /// </summary>
    /// <returns>Returns the DJB2 hashcode value of this response</returns>
    public override int GetHashCode() => this.Hash;

    /// <summary>
    /// Converts the <see cref="DeviceData"/> payloads into an inherited byte array
    /// </summary>
    /// <param name="other">The device response instance to be converted from</param>
    public static implicit operator byte[](DeviceData other) => other.bytes;

    /// <summary>
    /// Converts the <see cref="DeviceData"/> payloads into an inherited <see cref="System.Memory{T}"/> value set for <see cref="byte"/> type technically
    /// </summary>
    /// <param name="other">The device response instance to be converted from</param>
    public static implicit operator Memory<byte>(DeviceData other) => other.bytes.AsMemory();

    /// <summary>
    /// Converts the <see cref="DeviceData"/> payloads into an inherited <see cref="System.Span{T}"/> instance that represents a type-safe and memory-safe of contiguous region of arbitrary memory in a sequential representation that can be stored either on managed or the unmanaged heap
    /// </summary>
    /// <param name="other">The device response instance to be converted from</param>
    public static implicit operator Span<byte>(DeviceData other) => other.bytes.AsSpan();

    /// <summary>
    /// Creates a new memory handle for a memory manager object, producing a <see cref="System.Buffers.MemoryHandle"/> that prevents its object from being moved or garbage collected
    /// </summary>
    public unsafe MemoryHandle Pin()
    {
        // The pinned handle is released only when the returned MemoryHandle is disposed; until
        // then the array cannot move.
        var pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        // The pointer is taken from the array data reference, which is valid for a zero-length
        // array too.
        return new(Unsafe.Add<byte>(Unsafe.AsPointer(ref MemoryMarshal.GetArrayDataReference(bytes)), 0), pin, null);
    }

    /// <summary>
    /// Returns the instance of <see cref="ByteArraySlice"/> that represents a section of bytes in the collection of the bytes from this <see cref="DeviceData"/>
    /// </summary>
    /// <returns>Returns the instance of <see cref="ByteArraySlice"/> with the memory location reference from the bytes of current <see cref="DeviceData"/></returns>
    public ByteArraySlice ToByteArraySlice() => new(bytes);

    /// <summary>
    /// Gets the new instance of <see cref="ByteArraySlice"/> that represents a section of bytes in the collection of the bytes from this <see cref="DeviceData"/> with the specified index start for offset and the length of how many bytes to be taken out as a slice
    /// </summary>
    /// <param name="start">The index start for offset of the collection of the bytes from this response</param>
    /// <param name="length">How many bytes to be taken out as a slice</param>
    /// <returns>Returns the new instance of <see cref="ByteArraySlice"/> with the memory location reference from the bytes of current <see cref="DeviceData"/></returns>
    public ByteArraySlice ToByteArraySlice(int start, int length) => new(new ArraySegment<byte>(bytes, start, length));

    /// <summary>
    /// Gets the new instance of <see cref="ReadOnlyMemory{T}"/> type that represents a contiguous region of the arbitrary memory with the bytes that was declared for this <see cref="DeviceData"/> instance
    /// </summary>
    /// <returns>Returns the new instance of <see cref="ReadOnlyMemory{T}"/> type</returns>
    /// <inheritdoc cref="Memory{T}.AsMemory(T[])" />
    public ReadOnlyMemory<byte> AsReadOnlyMemory() => ((byte[])this).AsMemory();

    /// <summary>
    /// Gets the new instance of <see cref="ReadOnlyMemory{T}"/> type that represents a contiguous region of the arbitrary memory with the bytes that was declared for this <see cref="DeviceData"/> instance from the specified index start for offset
    /// </summary>
    /// <returns>Returns the new instance of <see cref="ReadOnlyMemory{T}"/> type</returns>
    /// <inheritdoc cref="Memory{T}.AsMemory(T[], int)" />
    public ReadOnlyMemory<byte> AsReadOnlyMemory(int start) => ((byte[])this).AsMemory(start);

    /// <summary>
    /// Gets the new instance of <see cref="ReadOnlyMemory{T}"/> type that represents a contiguous region of the arbitrary memory with the bytes that was declared for this <see cref="DeviceData"/> instance from the specified index start for offset and the length of the slice
    /// </summary>
    /// <inheritdoc cref="Memory{T}.AsMemory(T[], int, int)" />
    public ReadOnlyMemory<byte> AsReadOnlyMemory(int start, int length) => ((byte[])this).AsMemory(start, length);

    /// <summary>
    /// Gets the new instance of <see cref="ReadOnlySpan{T}"/> ref struct that represents a contiguous region of the arbitrary memory with the bytes that was declared for this <see cref="DeviceData"/> instance for a type-safe and memory-safe type with no heap allocations
    /// </summary>
    /// <returns>Returns the new instance of <see cref="ReadOnlySpan{T}"/> type</returns>
    /// <inheritdoc cref="Span{T}.AsSpan(T[])" />
    public ReadOnlySpan<byte> AsReadOnlySpan() => ((byte[])this).AsSpan();

    /// <summary>
    /// Gets the new instance of <see cref="ReadOnlySpan{T}"/> ref struct that represents a contiguous region of the arbitrary memory with the bytes that was declared for this <see cref="DeviceData"/> instance from the specified index start for offset and the length of the slice to be taken as a new span of the sequence
    /// </summary>
    /// <returns>Returns the new instance of <see cref="ReadOnlySpan{T}"/> type</returns>
    /// <inheritdoc cref="Span{T}.AsSpan(T[], int)"/>
    public ReadOnlySpan<byte> AsReadOnlySpan(int start) => ((byte[])this).AsSpan(start);

    /// <summary>
    /// Gets the new instance of <see cref="ReadOnlySpan{T}"/> ref struct that represents a contiguous region of the arbitrary memory with the bytes that was declared for this <see cref="DeviceData"/> instance from the specified index start for offset and the length of the slice to be taken as a new span of the sequence
    /// </summary>
    /// <returns>Returns the new instance of <see cref="ReadOnlySpan{T}"/> type</returns>
    /// <inheritdoc cref="Span{T}.AsSpan(T[], int, int)" />
    public ReadOnlySpan<byte> AsReadOnlySpan(int start, int length) => ((byte[])this).AsSpan(start, length);

    /// <summary>
    /// Gets the new instance of <see cref="ReadOnlySequence{T}"/> type from the bytes of this response
    /// </summary>
    /// <returns>Returns a new instance of <see cref="ReadOnlySequence{T}"/> containing all bytes from this response</returns>
    public ReadOnlySequence<byte> ToReadOnlySequence() => new ReadOnlySequence<byte>(bytes);
}
