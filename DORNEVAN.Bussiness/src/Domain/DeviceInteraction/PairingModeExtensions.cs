/*
 * Helpers for PairingMode backed by switches and two parallel arrays: bit tests, the four member
 * names and values, definedness checks on enum, int and string, single-name lookup and raw int
 * conversions. Count returns 4 to match the arrays, and index i of the names array names index i
 * of the values array.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Bussiness.Api.DeviceInteraction;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public static class PairingModeExtensions
    {
public static Int32 Count()
{
    return 4;
}

/// <summary>
/// Tests that all bits of flag are in e, not that the two values are equal.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static bool HasFlagFast(this PairingMode e, PairingMode flag)
{
    return (e & flag) == flag;
}

/// <summary>
/// The parameter copies live on the stack, so taking their addresses needs no fixed block.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(this PairingMode e, PairingMode flag)
{
    return HasFlagFastUnsafe(&e, &flag);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(PairingMode* e, PairingMode* flag)
{
    return (Int32)(*e & *flag) == (Int32)(*flag);
}

/// <summary>
/// Order here must follow EnumerationValues.
/// </summary>
private static readonly String[] EnumerationNames = new String[]
{
    "Siren",
    "Relay",
    "HardwareKeyFobs",
    "SoftwareKeyFobs"
};

private static readonly PairingMode[] EnumerationValues = new PairingMode[]
{
    PairingMode.Siren,
    PairingMode.Relay,
    PairingMode.HardwareKeyFobs,
    PairingMode.SoftwareKeyFobs
};

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static String[] GetNamesFast()
{
    return EnumerationNames;
}

/// <summary>
/// Returns the shared array; callers should read it, not modify it.
/// </summary>
public static PairingMode[] GetValuesFast()
{
    return EnumerationValues;
}

public static Boolean IsDefinedFast(PairingMode value)
{
    return value switch
    {
        PairingMode.Siren => true,
        PairingMode.Relay => true,
        PairingMode.HardwareKeyFobs => true,
        PairingMode.SoftwareKeyFobs => true,
        _ => false,
    };
}

/// <summary>
/// Unchecked cast, then exact match; an int matching no member gives false.
/// </summary>
public static Boolean IsDefinedFast(Int32 value)
{
    return IsDefinedFast((PairingMode)value);
}

public static Boolean IsDefinedFast(String value)
{
    return value switch
    {
        "Siren" => true,
        "Relay" => true,
        "HardwareKeyFobs" => true,
        "SoftwareKeyFobs" => true,
        _ => false,
    };
}

/// <summary>
/// Maps an exact member to its name; an undefined or combined value gives an empty string, so an
/// empty result means no match.
/// </summary>
public static String GetNameFast(this PairingMode e)
{
    return e switch
    {
        PairingMode.Siren => "Siren",
        PairingMode.Relay => "Relay",
        PairingMode.HardwareKeyFobs => "HardwareKeyFobs",
        PairingMode.SoftwareKeyFobs => "SoftwareKeyFobs",
        _ => "",
    };
}

/// <summary>
/// Reinterprets the bits without checks.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static PairingMode ToEnum(this Int32 self)
{
    return Unsafe.As<Int32, PairingMode>(ref self);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static Int32 ToUnderlying(this PairingMode self)
{
    return Unsafe.As<PairingMode, Int32>(ref self);
}
    }
}
