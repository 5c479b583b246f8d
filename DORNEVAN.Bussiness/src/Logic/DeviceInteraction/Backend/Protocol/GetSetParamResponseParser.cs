/*
 * Reads a parameter get/set reply held as a byte reference and a length. An empty reply means the
 * parameter does not exist, and an AccessType of NONE means it cannot be accessed.
 */
using System.Runtime.CompilerServices;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

internal readonly ref partial struct GetSetParamResponseParser
{
    private readonly ref byte dataPtr;
    private readonly int length;

    public bool IsParamNotExists
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => length == 0;
    }

    public bool IsParamSecuredOrNotExist
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => IsParamNotExists || !IsAccessible;
    }

    public bool IsAccessible
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => AccessType != ACCESS.NONE;
    }

    public int Length
    {
        // Gives one less than the raw length, so 5 becomes 4, and 0 or a negative length gives 0.
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => length <= 0 ? 0 : length - 1;
    }
}
