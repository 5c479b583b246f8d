/*
 * Helpers for DeviceReloadFlags written as switches and fixed arrays: bit tests, nine member names
 * and values in parallel arrays, definedness checks on enum, int and string, a flag-list name and
 * raw int conversions. GetNameFast treats the value as a set of bits and names every member it
 * contains, so it can return several names or none. Count, both arrays and both switches list the
 * same nine members and must be edited together.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

using DORNEVAN.Bussiness.Api.DeviceInteraction;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public static class DeviceReloadFlagsExtensions
    {
public static Int32 Count()
{
    return 9;
}

/// <summary>
/// True only when all bits of flag are present in e; passing two flags at once asks for both, not
/// either.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static bool HasFlagFast(this DeviceReloadFlags e, DeviceReloadFlags flag)
{
    return (e & flag) == flag;
}

/// <summary>
/// Works on the addresses of the stack copies of its arguments, so the pointer overload needs no
/// pinning.
/// </summary>
[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(this DeviceReloadFlags e, DeviceReloadFlags flag)
{
    return HasFlagFastUnsafe(&e, &flag);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public unsafe static bool HasFlagFastUnsafe(DeviceReloadFlags* e, DeviceReloadFlags* flag)
{
    return (Int32)(*e & *flag) == (Int32)(*flag);
}

/// <summary>
/// Same order as EnumerationValues, so entry i names value i.
/// </summary>
private static readonly String[] EnumerationNames = new String[]
{
    "Core",
    "ReloadAll",
    "Descriptor",
    "StmFirmware",
    "NRFFirmware",
    "SerialNumber",
    "ManufactoryInfo",
    "DisconnectAfterLoad",
    "ReloadAllWithDisconnect"
};

private static readonly DeviceReloadFlags[] EnumerationValues = new DeviceReloadFlags[]
{
    DeviceReloadFlags.Core,
    DeviceReloadFlags.ReloadAll,
    DeviceReloadFlags.Descriptor,
    DeviceReloadFlags.StmFirmware,
    DeviceReloadFlags.NRFFirmware,
    DeviceReloadFlags.SerialNumber,
    DeviceReloadFlags.ManufactoryInfo,
    DeviceReloadFlags.DisconnectAfterLoad,
    DeviceReloadFlags.ReloadAllWithDisconnect
};

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static String[] GetNamesFast()
{
    return EnumerationNames;
}

/// <summary>
/// Returns the shared static array; callers must not write into it.
/// </summary>
public static DeviceReloadFlags[] GetValuesFast()
{
    return EnumerationValues;
}

public static Boolean IsDefinedFast(DeviceReloadFlags value)
{
    return value switch
    {
        DeviceReloadFlags.Core => true,
        DeviceReloadFlags.ReloadAll => true,
        DeviceReloadFlags.Descriptor => true,
        DeviceReloadFlags.StmFirmware => true,
        DeviceReloadFlags.NRFFirmware => true,
        DeviceReloadFlags.SerialNumber => true,
        DeviceReloadFlags.ManufactoryInfo => true,
        DeviceReloadFlags.DisconnectAfterLoad => true,
        DeviceReloadFlags.ReloadAllWithDisconnect => true,
        _ => false,
    };
}

/// <summary>
/// Only an int equal to one member's value is true; a bitwise mix of several flags is false unless
/// it is itself a member.
/// </summary>
public static Boolean IsDefinedFast(Int32 value)
{
    return IsDefinedFast((DeviceReloadFlags)value);
}

/// <summary>
/// Case-sensitive exact match on a single name, so GetNameFast output such as "Core;" is rejected
/// because of its trailing semicolon.
/// </summary>
public static Boolean IsDefinedFast(String value)
{
    return value switch
    {
        "Core" => true,
        "ReloadAll" => true,
        "Descriptor" => true,
        "StmFirmware" => true,
        "NRFFirmware" => true,
        "SerialNumber" => true,
        "ManufactoryInfo" => true,
        "DisconnectAfterLoad" => true,
        "ReloadAllWithDisconnect" => true,
        _ => false,
    };
}

/// <summary>
/// Checks each member in declaration order and appends its name plus a semicolon when all its bits
/// are set in e. When one member's bits include another's, both names appear. A value holding no
/// member's bits gives an empty string.
/// </summary>
public static String GetNameFast(this DeviceReloadFlags e)
{
    StringBuilder result = new StringBuilder();
    if (HasFlagFast(e, DeviceReloadFlags.Core))
    {
        result.Append("Core;");
    }

    if (HasFlagFast(e, DeviceReloadFlags.ReloadAll))
    {
        result.Append("ReloadAll;");
    }

    if (HasFlagFast(e, DeviceReloadFlags.Descriptor))
    {
        result.Append("Descriptor;");
    }

    if (HasFlagFast(e, DeviceReloadFlags.StmFirmware))
    {
        result.Append("StmFirmware;");
    }

    if (HasFlagFast(e, DeviceReloadFlags.NRFFirmware))
    {
        result.Append("NRFFirmware;");
    }

    if (HasFlagFast(e, DeviceReloadFlags.SerialNumber))
    {
        result.Append("SerialNumber;");
    }

    if (HasFlagFast(e, DeviceReloadFlags.ManufactoryInfo))
    {
        result.Append("ManufactoryInfo;");
    }

    if (HasFlagFast(e, DeviceReloadFlags.DisconnectAfterLoad))
    {
        result.Append("DisconnectAfterLoad;");
    }

    if (HasFlagFast(e, DeviceReloadFlags.ReloadAllWithDisconnect))
    {
        result.Append("ReloadAllWithDisconnect;");
    }

    return result.ToString();
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static DeviceReloadFlags ToEnum(this Int32 self)
{
    return Unsafe.As<Int32, DeviceReloadFlags>(ref self);
}

[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
public static Int32 ToUnderlying(this DeviceReloadFlags self)
{
    return Unsafe.As<DeviceReloadFlags, Int32>(ref self);
}
    }
}
