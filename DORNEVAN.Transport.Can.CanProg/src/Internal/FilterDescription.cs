/*
 * Holds an acceptance filter as ID type, filter kind, ID and mask. AllowAll uses mask mode, ID 0
 * and an all-ones mask.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal struct FilterDescription
{
    public readonly CanIdType IdType;
    public readonly FilterType Type;
    public readonly uint Id;
    public readonly uint Mask;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static FilterDescription AllowAll()
        => new(CanIdType.StandardId, FilterType.ByMask, 0, uint.MaxValue);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static FilterDescription FromCanId(
        ushort id0, ushort id1, ushort id2, ushort id3
    )
    {
        // Packs the first value into bits 21 to 31 and the second from bit 5 up. For example, 1
        // and 2 give 2097152 | 64 = 2097216. Bits of id0 above its low eleven are shifted out.
        uint id = (uint)id0 << 21 | (uint)id1 << 5;
        uint mask = (uint)id2 << 21 | (uint)id3 << 5;

        return new FilterDescription(CanIdType.StandardId, FilterType.ById, id, mask);
    }

    public FilterDescription(
        CanIdType idType, FilterType type, uint id, uint mask
    )
    {
        IdType = idType;
        Type = type;
        Id = id;
        Mask = mask;
    }
}
