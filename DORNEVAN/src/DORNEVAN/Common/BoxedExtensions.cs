/*
 * Returns a ref into a Boxed struct's payload, so writes through it change the boxed value in
 * place.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.HighPerformance;

namespace DORNEVAN.Common;

public static class BoxedExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ref T GetReference<T>(this Boxed<T> box) where T : struct
    {
        return ref Unsafe.Unbox<T>(box);
    }
}
