/*
 * Hands out increasing nonzero int ids in a thread-safe way, with a separate counter for each type
 * argument T, because each closed generic type has its own static field.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal static class UniqueIdentityManager<T>
{
    // ReSharper disable once StaticMemberInGenericType
    // not a bug; used intentionally
    private static int lastId;

    public static int GetId()
    {
        Unsafe.SkipInit(out int current);
        Unsafe.SkipInit(out int result);

        do
        {
            // Skips zero after the counter wraps: past int.MaxValue it continues through the
            // negative numbers, then jumps from -1 to 1.
            result = Interlocked.Increment(ref lastId);
        } while (result == 0);

        Interlocked.CompareExchange(ref current, result, 0);

        return current;
    }
}
