/*
 * Helpers for AutostartDataFlags written out as switches and fixed arrays: bit tests, the member
 * names and values, definedness checks on enum, int and string, a name string and raw int
 * conversions. Count and both arrays are kept by hand to the same three members in the same order,
 * so index i in one matches index i in the other.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

using DORNEVAN.Bussiness.Api.DeviceInteraction;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public static class AutostartDataFlagsExtensions
    {
public static Int32 Count()
{
    return 3;
}

/// <summary>
/// True only when every bit of flag is set in e; a flag of 0 passes for any e.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static bool HasFlagFast(this AutostartDataFlags e, AutostartDataFlags flag)
{
    return (e & flag) == flag;
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(this AutostartDataFlags e, AutostartDataFlags flag)
{
    return HasFlagFastUnsafe(&e, &flag);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(AutostartDataFlags* e, AutostartDataFlags* flag)
{
    return (Int32)(*e & *flag) == (Int32)(*flag);
}

private static readonly String[] EnumerationNames = new String[]
{
    "In",
    "Id",
    "Out"
};

private static readonly AutostartDataFlags[] EnumerationValues = new AutostartDataFlags[]
{
    AutostartDataFlags.In,
    AutostartDataFlags.Id,
    AutostartDataFlags.Out
};

/// <summary>
/// Returns the shared array, not a copy; writing into it changes what every later caller sees.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static String[] GetNamesFast()
{
    return EnumerationNames;
}

public static AutostartDataFlags[] GetValuesFast()
{
    return EnumerationValues;
}

/// <summary>
/// Matches exact member values only; a combination like In|Out is false unless it equals a member.
/// </summary>
public static Boolean IsDefinedFast(AutostartDataFlags value)
{
    return value switch
    {
        AutostartDataFlags.In => true,
        AutostartDataFlags.Id => true,
        AutostartDataFlags.Out => true,
        _ => false,
    };
}

public static Boolean IsDefinedFast(Int32 value)
{
    return IsDefinedFast((AutostartDataFlags)value);
}

public static Boolean IsDefinedFast(String value)
{
    return value switch
    {
        "In" => true,
        "Id" => true,
        "Out" => true,
        _ => false,
    };
}

/// <summary>
/// Lists every member whose bits are all in e, in declaration order, each followed by a semicolon:
/// In plus Out gives "In;Out;". A value holding no member's bits gives an empty string.
/// </summary>
public static String GetNameFast(this AutostartDataFlags e)
{
    StringBuilder result = new StringBuilder();
    if (HasFlagFast(e, AutostartDataFlags.In))
    {
        result.Append("In;");
    }

    if (HasFlagFast(e, AutostartDataFlags.Id))
    {
        result.Append("Id;");
    }

    if (HasFlagFast(e, AutostartDataFlags.Out))
    {
        result.Append("Out;");
    }

    return result.ToString();
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static AutostartDataFlags ToEnum(this Int32 self)
{
    return Unsafe.As<Int32, AutostartDataFlags>(ref self);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static Int32 ToUnderlying(this AutostartDataFlags self)
{
    return Unsafe.As<AutostartDataFlags, Int32>(ref self);
}
    }
}
