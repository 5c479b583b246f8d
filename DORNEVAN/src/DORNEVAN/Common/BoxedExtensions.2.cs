/*
 * Returns a ref into the struct held by a Boxed<T> via Unsafe.Unbox, so writes through it change
 * the boxed value in place.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

public static class BoxedExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ref T GetReference<T>(this Boxed<T> box) where T : struct
    {
        return ref Unsafe.Unbox<T>(box);
    }
}
