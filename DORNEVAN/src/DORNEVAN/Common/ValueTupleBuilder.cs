using System.Runtime.CompilerServices;

namespace DORNEVAN.Common;

/// <summary>
/// Builds a value tuple from two values; usable as a method group, e.g. CombineLatest(other, ValueTupleBuilder.AsValueTuple).
/// </summary>
public static class ValueTupleBuilder
{
    public static (T1, T2) AsValueTuple<T1, T2>(this T1 item1, T2 item2) => (item1, item2);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static (T1, T2) AsValueTupleOptimized<T1, T2>(this T1 item1, T2 item2) => (item1, item2);
}
