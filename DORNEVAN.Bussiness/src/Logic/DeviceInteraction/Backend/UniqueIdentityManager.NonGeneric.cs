/*
 * Hands out process-wide integer ids from a shared counter that is incremented atomically and
 * skips 0. The first call returns 1, and once the counter wraps past int.MaxValue the ids turn
 * negative.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal static class UniqueIdentityManager
{
    [SkipLocalsInit]
    public static int GetId()
    {
        int initial = 0;
        int id;
        do
        {
            id = Interlocked.Increment(ref lastId);
        } while (id == 0);

        Interlocked.CompareExchange(ref initial, id, 0);

        return initial;
    }

    private static int lastId;
}
