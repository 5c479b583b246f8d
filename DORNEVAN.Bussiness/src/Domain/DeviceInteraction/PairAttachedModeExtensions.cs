/*
 * Helpers for PairAttachedMode written as explicit switches and two parallel arrays: bit tests,
 * the three member names and values, definedness checks on enum, int and string, a single-name
 * lookup and raw int conversions. The arrays, switches and Count all cover Siren, Software and
 * Hardware and must change together.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Bussiness.Api.DeviceInteraction;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public static class PairAttachedModeExtensions
    {
public static Int32 Count()
{
    return 3;
}

/// <summary>
/// All-bits test rather than equality; a flag of 0 is true for any e.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static bool HasFlagFast(this PairAttachedMode e, PairAttachedMode flag)
{
    return (e & flag) == flag;
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(this PairAttachedMode e, PairAttachedMode flag)
{
    return HasFlagFastUnsafe(&e, &flag);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(PairAttachedMode* e, PairAttachedMode* flag)
{
    return (Int32)(*e & *flag) == (Int32)(*flag);
}

private static readonly String[] EnumerationNames = new String[]
{
    "Siren",
    "Software",
    "Hardware"
};

private static readonly PairAttachedMode[] EnumerationValues = new PairAttachedMode[]
{
    PairAttachedMode.Siren,
    PairAttachedMode.Software,
    PairAttachedMode.Hardware
};

/// <summary>
/// Shared array returned as is; writing into it alters every later caller's view.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static String[] GetNamesFast()
{
    return EnumerationNames;
}

public static PairAttachedMode[] GetValuesFast()
{
    return EnumerationValues;
}

public static Boolean IsDefinedFast(PairAttachedMode value)
{
    return value switch
    {
        PairAttachedMode.Siren => true,
        PairAttachedMode.Software => true,
        PairAttachedMode.Hardware => true,
        _ => false,
    };
}

/// <summary>
/// Casts the int unchecked, then matches exact member values.
/// </summary>
public static Boolean IsDefinedFast(Int32 value)
{
    return IsDefinedFast((PairAttachedMode)value);
}

/// <summary>
/// Case-sensitive, so "siren" is false.
/// </summary>
public static Boolean IsDefinedFast(String value)
{
    return value switch
    {
        "Siren" => true,
        "Software" => true,
        "Hardware" => true,
        _ => false,
    };
}

/// <summary>
/// Only an exact member gives a name; anything else, such as Siren|Hardware, gives an empty string.
/// </summary>
public static String GetNameFast(this PairAttachedMode e)
{
    return e switch
    {
        PairAttachedMode.Siren => "Siren",
        PairAttachedMode.Software => "Software",
        PairAttachedMode.Hardware => "Hardware",
        _ => "",
    };
}

/// <summary>
/// Bit reinterpretation with no validation; check with IsDefinedFast first if undefined values must
/// be caught.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static PairAttachedMode ToEnum(this Int32 self)
{
    return Unsafe.As<Int32, PairAttachedMode>(ref self);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static Int32 ToUnderlying(this PairAttachedMode self)
{
    return Unsafe.As<PairAttachedMode, Int32>(ref self);
}
    }
}
