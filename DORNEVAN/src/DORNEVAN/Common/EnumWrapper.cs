/*
 * Stores an enum as a 32-bit int so it can be compared, hashed and, through AtomicEnum, swapped
 * with Interlocked without boxing. Equality and hashing work on that int, and a wrapper can be
 * compared with another wrapper or with a raw enum value.
 */
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Common;

[StructLayout(LayoutKind.Auto)]
public readonly struct EnumWrapper<TEnum>(TEnum value) : IEqualityOperators<EnumWrapper<TEnum>, EnumWrapper<TEnum>, bool>,
    IEqualityOperators<EnumWrapper<TEnum>, TEnum, bool>,
    IEquatable<EnumWrapper<TEnum>>, IEquatable<TEnum> where TEnum : struct, Enum
{
    /// <summary>
    /// The only field, so the struct's storage is one int, which AtomicEnum relies on when it
    /// reinterprets the struct as int.
    /// </summary>
    private readonly int value = ToInt32(value);

    /// <summary>
    /// Widens a 1- or 2-byte enum instead of reading 4 bytes from it; an 8-byte enum keeps its low
    /// 32 bits.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static int ToInt32(TEnum value) => Unsafe.SizeOf<TEnum>() switch
    {
        1 => Unsafe.As<TEnum, byte>(ref value),
        2 => Unsafe.As<TEnum, ushort>(ref value),
        _ => Unsafe.As<TEnum, int>(ref value),
    };

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator==(EnumWrapper<TEnum> left, EnumWrapper<TEnum> right) {
        return left.Equals(right);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(EnumWrapper<TEnum> left, EnumWrapper<TEnum> right) {
        return !left.Equals(right);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator==(EnumWrapper<TEnum> left, TEnum right) {
        return left.Equals(right);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(EnumWrapper<TEnum> left, TEnum right) {
        return !left.Equals(right);
    }

    public bool Equals(EnumWrapper<TEnum> other)
    {
        return value == other.value;
    }

    public bool Equals(TEnum other)
    {
        return value == ToInt32(other);
    }

    public override bool Equals(object? obj)
    {
        // A boxed raw TEnum never matches here; only a boxed wrapper can compare equal.
        return obj is EnumWrapper<TEnum> other && Equals(other);
    }

    public override int GetHashCode()
    {
        // Equal wrappers share the int, so the hash agrees with Equals; an sbyte-backed value of
        // -1 is stored and hashed as 255.
        return value;
    }
}
