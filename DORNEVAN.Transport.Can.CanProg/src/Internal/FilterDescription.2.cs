/*
 * Describes one CAN filter: the ID kind, the filter kind, and two 32-bit words whose meaning
 * depends on the kind. The factories build two preset cases, and the constructor stores all four
 * fields as given.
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
        => new FilterDescription(CanIdType.StandardId, FilterType.ByMask, 0, 0xFFFFFFFF);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static FilterDescription FromCanId(ushort id0, ushort id1, ushort id2, ushort id3)
    {
        // id0 is shifted to bit 21 and id1 to bit 5; the mask words are built the same way from
        // id2 and id3. For example, id0 = 1 and id1 = 1 give 0x200000 | 0x20 = 0x200020. Only the
        // low 11 bits of id0 survive the shift.
        var id = (uint)id0 << 21 | (uint)id1 << 5;
        var mask = (uint)id2 << 21 | (uint)id3 << 5;
        return new FilterDescription(CanIdType.StandardId, FilterType.ById, id, mask);
    }

    public FilterDescription(CanIdType idType, FilterType type, uint id, uint mask)
    {
        IdType = idType;
        Type = type;
        Id = id;
        Mask = mask;
    }
}
