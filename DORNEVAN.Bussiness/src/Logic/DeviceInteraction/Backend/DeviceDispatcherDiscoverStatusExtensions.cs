/*
 * Gives fast helpers for the DeviceDispatcherDiscoverStatus enum: flag tests, name and value
 * lists, checks for defined values, name lookup and raw int conversions. The four members Zombied,
 * Accepted, Discarded and AlreadyExists are written out by hand in each helper, so adding a member
 * means updating Count, both arrays, both IsDefinedFast checks and GetNameFast together.
 * GetNamesFast and GetValuesFast return the same static arrays on every call, so callers must
 * treat them as read-only.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal static class DeviceDispatcherDiscoverStatusExtensions
{
    /// <summary>
    /// Matches the four members listed in EnumerationNames and EnumerationValues.
    /// </summary>
    public static int Count() => 4;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this DeviceDispatcherDiscoverStatus e, DeviceDispatcherDiscoverStatus flag)
    {
        // True only when every bit of flag is also set in e; a flag of zero always gives true,
        // because (e & 0) == 0.
        return (e & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this DeviceDispatcherDiscoverStatus e, DeviceDispatcherDiscoverStatus flag)
    {
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(DeviceDispatcherDiscoverStatus* e, DeviceDispatcherDiscoverStatus* flag)
    {
        // Reads both values as 32-bit ints through the pointers and applies the same test as
        // HasFlagFast.
        return (*(int*)e & *(int*)flag) == *(int*)flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast()
    {
        return EnumerationNames;
    }

    public static DeviceDispatcherDiscoverStatus[] GetValuesFast()
    {
        return EnumerationValues;
    }

    public static bool IsDefinedFast(DeviceDispatcherDiscoverStatus value)
    {
        // Matches only exact member values, so a combination of several flags counts as not
        // defined.
        return value
            is DeviceDispatcherDiscoverStatus.Zombied
            or DeviceDispatcherDiscoverStatus.Accepted
            or DeviceDispatcherDiscoverStatus.Discarded
            or DeviceDispatcherDiscoverStatus.AlreadyExists;
    }

    /// <summary>
    /// Any int other than the four member values gives false.
    /// </summary>
    public static bool IsDefinedFast(int value) => IsDefinedFast((DeviceDispatcherDiscoverStatus)value);

    public static bool IsDefinedFast(string value)
    {
        // Uses ordinal, case-sensitive string comparison, so "accepted" gives false, and a null
        // string also gives false.
        return value is
            nameof(DeviceDispatcherDiscoverStatus.Zombied) or
            nameof(DeviceDispatcherDiscoverStatus.Accepted) or
            nameof(DeviceDispatcherDiscoverStatus.Discarded) or
            nameof(DeviceDispatcherDiscoverStatus.AlreadyExists);
    }

    public static string GetNameFast(this DeviceDispatcherDiscoverStatus e)
    {
        // Unknown values, including flag combinations, return an empty string instead of throwing.
        return e switch
        {
            DeviceDispatcherDiscoverStatus.Zombied => nameof(DeviceDispatcherDiscoverStatus.Zombied),
            DeviceDispatcherDiscoverStatus.Accepted => nameof(DeviceDispatcherDiscoverStatus.Accepted),
            DeviceDispatcherDiscoverStatus.Discarded => nameof(DeviceDispatcherDiscoverStatus.Discarded),
            DeviceDispatcherDiscoverStatus.AlreadyExists => nameof(DeviceDispatcherDiscoverStatus.AlreadyExists),
            _ => ""
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static DeviceDispatcherDiscoverStatus ToEnum(this int self)
    {
        // Reinterprets the bits without a range check, so an out-of-range int becomes an undefined
        // enum value; IsDefinedFast can check the result.
        return Unsafe.As<int, DeviceDispatcherDiscoverStatus>(ref self);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this DeviceDispatcherDiscoverStatus self)
    {
        return Unsafe.As<DeviceDispatcherDiscoverStatus, int>(ref self);
    }

    /// <summary>
    /// Index for index, this array follows the same order as EnumerationValues.
    /// </summary>
    private static readonly string[] EnumerationNames =
    [
        nameof(DeviceDispatcherDiscoverStatus.Zombied),
        nameof(DeviceDispatcherDiscoverStatus.Accepted),
        nameof(DeviceDispatcherDiscoverStatus.Discarded),
        nameof(DeviceDispatcherDiscoverStatus.AlreadyExists)
    ];

    private static readonly DeviceDispatcherDiscoverStatus[] EnumerationValues =
    [
        DeviceDispatcherDiscoverStatus.Zombied,
        DeviceDispatcherDiscoverStatus.Accepted,
        DeviceDispatcherDiscoverStatus.Discarded,
        DeviceDispatcherDiscoverStatus.AlreadyExists
    ];
}
