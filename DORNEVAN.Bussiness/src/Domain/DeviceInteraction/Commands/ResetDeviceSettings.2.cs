/*
 * Defines a bit-flag set of reset options and a two-value stage enum. Each has a static helper
 * class that answers name, value, definedness and flag questions from hard-coded arrays and
 * switches instead of System.Enum. Adding a member means editing the enum, both arrays, Count and
 * every switch together.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

using System.Runtime.CompilerServices;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

/// <summary>
/// Each member is a distinct power of two, so options combine with |; for example ResetUser |
/// IncludeHardware is 18.
/// </summary>
[System.Flags]
public enum ResetDeviceSettingsFlags
{
    ResetAll = 1,
    ResetUser = 2,
    StmRestore = 4,
    NRFRestore = 8,
    IncludeHardware = 16,
}

public enum ResetSettingsStages
{
    Run,
    Done
}

public static class ResetDeviceSettingsFlagsExtensions
{
    /// <summary>
    /// Parallel to EnumerationValues by index, because GetNameFast pairs entry i of each array, so
    /// order and length must match.
    /// </summary>
    private static readonly string[] EnumerationNames =
        { "ResetAll", "ResetUser", "StmRestore", "NRFRestore", "IncludeHardware" };

    private static readonly ResetDeviceSettingsFlags[] EnumerationValues =
    {
        ResetDeviceSettingsFlags.ResetAll,
        ResetDeviceSettingsFlags.ResetUser,
        ResetDeviceSettingsFlags.StmRestore,
        ResetDeviceSettingsFlags.NRFRestore,
        ResetDeviceSettingsFlags.IncludeHardware,
    };

    /// <summary>
    /// Hard-coded rather than derived from the arrays, so it must be updated with them.
    /// </summary>
    public static int Count() => 5;

    /// <summary>
    /// True only when every bit of flag is set in e: for e = 5 and flag = 4, 5 &amp; 4 is 4, so
    /// true; flag = 6 gives 4, not 6, so false.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this ResetDeviceSettingsFlags e, ResetDeviceSettingsFlags flag)
        => (e & flag) == flag;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this ResetDeviceSettingsFlags e, ResetDeviceSettingsFlags flag)
        => HasFlagFastUnsafe(&e, &flag);

    /// <summary>
    /// Reads both values as 32-bit ints, matching the enum's default int underlying type; both
    /// pointers must point at live values.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(ResetDeviceSettingsFlags* e, ResetDeviceSettingsFlags* flag)
        => (*(int*)e & *(int*)flag) == *(int*)flag;

    /// <summary>
    /// Returns the shared static array itself, so a caller writing into it changes what later
    /// calls, and GetNameFast, see.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() => EnumerationNames;

    public static ResetDeviceSettingsFlags[] GetValuesFast() => EnumerationValues;

    /// <summary>
    /// Matches single members only, so combinations such as 3 (ResetAll | ResetUser) and 0 return
    /// false.
    /// </summary>
    public static bool IsDefinedFast(ResetDeviceSettingsFlags value) => value switch
    {
        ResetDeviceSettingsFlags.ResetAll
            or ResetDeviceSettingsFlags.ResetUser
            or ResetDeviceSettingsFlags.StmRestore
            or ResetDeviceSettingsFlags.NRFRestore
            or ResetDeviceSettingsFlags.IncludeHardware => true,
        _ => false,
    };

    /// <summary>
    /// The int is cast without a range check before matching.
    /// </summary>
    public static bool IsDefinedFast(int value) => IsDefinedFast((ResetDeviceSettingsFlags)value);

    /// <summary>
    /// Comparison is exact and case-sensitive; null falls to the default arm.
    /// </summary>
    public static bool IsDefinedFast(string value) => value switch
    {
        "ResetAll" or "ResetUser" or "StmRestore" or "NRFRestore" or "IncludeHardware" => true,
        _ => false,
    };

    /// <summary>
    /// Lists set flags in declaration order, each followed by a semicolon: 5 gives
    /// "ResetAll;StmRestore;", and a value with no known bits gives an empty string.
    /// </summary>
    public static string GetNameFast(this ResetDeviceSettingsFlags e)
    {
        var builder = new System.Text.StringBuilder();
        for (int i = 0; i < EnumerationValues.Length; i++)
        {
            if (HasFlagFast(e, EnumerationValues[i]))
            {
                builder.Append(EnumerationNames[i]).Append(';');
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Reinterprets the bits without validation; check with IsDefinedFast when a single member is
    /// required.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static ResetDeviceSettingsFlags ToEnum(this int self)
        => Unsafe.As<int, ResetDeviceSettingsFlags>(ref self);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this ResetDeviceSettingsFlags self)
        => Unsafe.As<ResetDeviceSettingsFlags, int>(ref self);
}

public static class ResetSettingsStagesExtensions
{
    /// <summary>
    /// Run is 0 and Done is 1 by default numbering.
    /// </summary>
    private static readonly string[] EnumerationNames = { "Run", "Done" };

    private static readonly ResetSettingsStages[] EnumerationValues =
        { ResetSettingsStages.Run, ResetSettingsStages.Done };

    public static int Count() => 2;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this ResetSettingsStages e, ResetSettingsStages flag)
        => (e & flag) == flag;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this ResetSettingsStages e, ResetSettingsStages flag)
        => HasFlagFastUnsafe(&e, &flag);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(ResetSettingsStages* e, ResetSettingsStages* flag)
        => (*(int*)e & *(int*)flag) == *(int*)flag;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() => EnumerationNames;

    public static ResetSettingsStages[] GetValuesFast() => EnumerationValues;

    public static bool IsDefinedFast(ResetSettingsStages value) => value switch
    {
        ResetSettingsStages.Run or ResetSettingsStages.Done => true,
        _ => false,
    };

    public static bool IsDefinedFast(int value) => IsDefinedFast((ResetSettingsStages)value);

    public static bool IsDefinedFast(string value) => value switch
    {
        "Run" or "Done" => true,
        _ => false,
    };

    /// <summary>
    /// Matches the exact value, unlike the flags version, so any other int cast to this enum yields
    /// an empty string.
    /// </summary>
    public static string GetNameFast(this ResetSettingsStages e) => e switch
    {
        ResetSettingsStages.Run => "Run",
        ResetSettingsStages.Done => "Done",
        _ => "",
    };

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static ResetSettingsStages ToEnum(this int self)
        => Unsafe.As<int, ResetSettingsStages>(ref self);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this ResetSettingsStages self)
        => Unsafe.As<ResetSettingsStages, int>(ref self);
}
