/*
 * Helpers for RadioHidState using switches and two parallel arrays: bit tests, member names and
 * values, definedness checks on enum, int and string, single-name lookup and raw int conversions.
 * Both arrays list Second, Unknown and Classic in one order, which Count's 3 mirrors.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Bussiness.Api.DeviceInteraction;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public static class RadioHidStateExtensions
    {
public static Int32 Count()
{
    return 3;
}

/// <summary>
/// All-bits test; a flag of 0 passes for any e.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static bool HasFlagFast(this RadioHidState e, RadioHidState flag)
{
    return (e & flag) == flag;
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(this RadioHidState e, RadioHidState flag)
{
    return HasFlagFastUnsafe(&e, &flag);
}

/// <summary>
/// Compares as Int32 after masking; both pointers must point to readable values.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(RadioHidState* e, RadioHidState* flag)
{
    return (Int32)(*e & *flag) == (Int32)(*flag);
}

private static readonly String[] EnumerationNames = new String[]
{
    "Second",
    "Unknown",
    "Classic"
};

private static readonly RadioHidState[] EnumerationValues = new RadioHidState[]
{
    RadioHidState.Second,
    RadioHidState.Unknown,
    RadioHidState.Classic
};

/// <summary>
/// Shared array returned directly; don't write into it.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static String[] GetNamesFast()
{
    return EnumerationNames;
}

public static RadioHidState[] GetValuesFast()
{
    return EnumerationValues;
}

public static Boolean IsDefinedFast(RadioHidState value)
{
    return value switch
    {
        RadioHidState.Second => true,
        RadioHidState.Unknown => true,
        RadioHidState.Classic => true,
        _ => false,
    };
}

public static Boolean IsDefinedFast(Int32 value)
{
    return IsDefinedFast((RadioHidState)value);
}

/// <summary>
/// Exact, case-sensitive name match.
/// </summary>
public static Boolean IsDefinedFast(String value)
{
    return value switch
    {
        "Second" => true,
        "Unknown" => true,
        "Classic" => true,
        _ => false,
    };
}

/// <summary>
/// Maps exact members only; anything else returns an empty string, which differs from the member
/// named Unknown.
/// </summary>
public static String GetNameFast(this RadioHidState e)
{
    return e switch
    {
        RadioHidState.Second => "Second",
        RadioHidState.Unknown => "Unknown",
        RadioHidState.Classic => "Classic",
        _ => "",
    };
}

/// <summary>
/// Reinterprets the int's bits with no check, so values outside the three members pass through.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static RadioHidState ToEnum(this Int32 self)
{
    return Unsafe.As<Int32, RadioHidState>(ref self);
}

/// <summary>
/// Inverse of ToEnum, returning the raw bits.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static Int32 ToUnderlying(this RadioHidState self)
{
    return Unsafe.As<RadioHidState, Int32>(ref self);
}
    }
}
