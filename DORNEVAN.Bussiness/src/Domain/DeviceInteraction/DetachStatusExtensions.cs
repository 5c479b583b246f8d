/*
 * Helpers for DetachStatus built from explicit switches and two parallel arrays: bit tests, names,
 * values, definedness checks on enum, int and string, a single-name lookup and raw int
 * conversions. Unlike the flag-list version used for flag sets, GetNameFast here maps only an
 * exact member value to its name.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Bussiness.Api.DeviceInteraction;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public static class DetachStatusExtensions
    {
/// <summary>
/// Hard-coded to the two entries in each array; it has to change along with them.
/// </summary>
public static Int32 Count()
{
    return 2;
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static bool HasFlagFast(this DetachStatus e, DetachStatus flag)
{
    return (e & flag) == flag;
}

/// <summary>
/// Passes the addresses of the parameter copies, which sit on the stack, so no pinning is needed.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(this DetachStatus e, DetachStatus flag)
{
    return HasFlagFastUnsafe(&e, &flag);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(DetachStatus* e, DetachStatus* flag)
{
    return (Int32)(*e & *flag) == (Int32)(*flag);
}

private static readonly String[] EnumerationNames = new String[]
{
    "Done",
    "Started"
};

private static readonly DetachStatus[] EnumerationValues = new DetachStatus[]
{
    DetachStatus.Done,
    DetachStatus.Started
};

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static String[] GetNamesFast()
{
    return EnumerationNames;
}

public static DetachStatus[] GetValuesFast()
{
    return EnumerationValues;
}

public static Boolean IsDefinedFast(DetachStatus value)
{
    return value switch
    {
        DetachStatus.Done => true,
        DetachStatus.Started => true,
        _ => false,
    };
}

/// <summary>
/// Casts without any range check, then defers to the enum overload.
/// </summary>
public static Boolean IsDefinedFast(Int32 value)
{
    return IsDefinedFast((DetachStatus)value);
}

public static Boolean IsDefinedFast(String value)
{
    return value switch
    {
        "Done" => true,
        "Started" => true,
        _ => false,
    };
}

/// <summary>
/// Exact match only; any other value, including a bitwise mix of both members, gives an empty
/// string.
/// </summary>
public static String GetNameFast(this DetachStatus e)
{
    return e switch
    {
        DetachStatus.Done => "Done",
        DetachStatus.Started => "Started",
        _ => "",
    };
}

/// <summary>
/// Reinterprets the bits with no validation; pair with IsDefinedFast when undefined values must be
/// caught.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static DetachStatus ToEnum(this Int32 self)
{
    return Unsafe.As<Int32, DetachStatus>(ref self);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static Int32 ToUnderlying(this DetachStatus self)
{
    return Unsafe.As<DetachStatus, Int32>(ref self);
}
    }
}
