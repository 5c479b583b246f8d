/*
 * Reads and writes an EnumWrapper field atomically by treating its storage as a single int and
 * handing it to Interlocked.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace DORNEVAN.Common;

public static class AtomicEnum
{
    public static void Set<TEnum>(ref EnumWrapper<TEnum> input, TEnum value) where TEnum : struct, Enum
    {
        Interlocked.Exchange(ref Unsafe.As<EnumWrapper<TEnum>, int>(ref input), EnumWrapper<TEnum>.ToInt32(value));
    }

    public static TEnum Get<TEnum>(ref EnumWrapper<TEnum> input) where TEnum : struct, Enum
    {
        Interlocked.MemoryBarrier();
        return Unsafe.As<EnumWrapper<TEnum>, TEnum>(ref input);
    }

    public static EnumWrapper<TEnum> Exchange<TEnum>(ref EnumWrapper<TEnum> input, TEnum value) where TEnum : struct, Enum
    {
        // Interlocked.Exchange returns the previous int, which is reinterpreted back into a
        // wrapper so the caller gets the old value.
        int result = Interlocked.Exchange(ref Unsafe.As<EnumWrapper<TEnum>, int>(ref input), EnumWrapper<TEnum>.ToInt32(value));
        return Unsafe.As<int, EnumWrapper<TEnum>>(ref result);
    }
}
