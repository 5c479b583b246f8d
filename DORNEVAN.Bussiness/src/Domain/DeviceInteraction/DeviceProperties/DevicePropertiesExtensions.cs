/*
 * Gives the DeviceProperties enum reflection-free helpers: flag tests, name and value tables,
 * membership checks and raw int conversions. The two arrays and the three switch expressions all
 * list the same sixteen members in the same order, so index i of GetNamesFast names index i of
 * GetValuesFast. Adding a member means updating Count, both arrays and all three switches
 * together.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

public static class DevicePropertiesExtensions
{
    /// <summary>
    /// Hard-coded to the sixteen entries of EnumerationNames and EnumerationValues. It does not
    /// read those arrays, so it has to be changed by hand along with them.
    /// </summary>
    public static int Count() => 16;

    [MethodImpl(MethodImplOptions.AggressiveInlining
        | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this DeviceProperties e, DeviceProperties flag)
    {
        return (e & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining
        | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this DeviceProperties e, DeviceProperties flag)
    {
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining
        | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(DeviceProperties* e, DeviceProperties* flag)
    {
        return (*(int*)e & *(int*)flag) == *(int*)flag;
    }

    private static readonly string[] EnumerationNames = ["STMVersion", "NRFVersion", "STMRevision", "NRFRevision", "DeviceStatus", "DeviceOffline", "DeviceAddress", "NRFDeviceType", "BootloaderMode", "DescriptorName", "ManufactoryInfo", "QualityOfSignal", "DeviceSerialNumber", "MinSupportedVersion", "DescriptorDeviceType", "DeviceAdvertisingName"];

    [MethodImpl(MethodImplOptions.AggressiveInlining
        | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() => EnumerationNames;

    private static readonly DeviceProperties[] EnumerationValues = [DeviceProperties.STMVersion, DeviceProperties.NRFVersion, DeviceProperties.STMRevision, DeviceProperties.NRFRevision, DeviceProperties.DeviceStatus, DeviceProperties.DeviceOffline, DeviceProperties.DeviceAddress, DeviceProperties.NRFDeviceType, DeviceProperties.BootloaderMode, DeviceProperties.DescriptorName, DeviceProperties.ManufactoryInfo, DeviceProperties.QualityOfSignal, DeviceProperties.DeviceSerialNumber, DeviceProperties.MinSupportedVersion, DeviceProperties.DescriptorDeviceType, DeviceProperties.DeviceAdvertisingName];

    public static DeviceProperties[] GetValuesFast() => EnumerationValues;

    /// <summary>
    /// Exact match against the sixteen listed members. Any value equal to none of them, including
    /// an OR of members that matches no single constant, returns false.
    /// </summary>
    public static bool IsDefinedFast(DeviceProperties value)
    {
        return value switch
        {
            DeviceProperties.STMVersion => true,
            DeviceProperties.NRFVersion => true,
            DeviceProperties.STMRevision => true,
            DeviceProperties.NRFRevision => true,
            DeviceProperties.DeviceStatus => true,
            DeviceProperties.DeviceOffline => true,
            DeviceProperties.DeviceAddress => true,
            DeviceProperties.NRFDeviceType => true,
            DeviceProperties.BootloaderMode => true,
            DeviceProperties.DescriptorName => true,
            DeviceProperties.ManufactoryInfo => true,
            DeviceProperties.QualityOfSignal => true,
            DeviceProperties.DeviceSerialNumber => true,
            DeviceProperties.MinSupportedVersion => true,
            DeviceProperties.DescriptorDeviceType => true,
            DeviceProperties.DeviceAdvertisingName => true,
            _ => false,
        };
    }

    /// <summary>
    /// The cast never throws, so any int is accepted and checked the same way. For example, -1
    /// returns false unless some member has that value.
    /// </summary>
    public static bool IsDefinedFast(int value)
    {
        return IsDefinedFast((DeviceProperties)value);
    }

    /// <summary>
    /// Case-sensitive match on the member names, so "stmversion" returns false. A null string
    /// matches no constant, falls to the discard arm and also returns false.
    /// </summary>
    public static bool IsDefinedFast(string value)
    {
        return value switch
        {
            "STMVersion" => true,
            "NRFVersion" => true,
            "STMRevision" => true,
            "NRFRevision" => true,
            "DeviceStatus" => true,
            "DeviceOffline" => true,
            "DeviceAddress" => true,
            "NRFDeviceType" => true,
            "BootloaderMode" => true,
            "DescriptorName" => true,
            "ManufactoryInfo" => true,
            "QualityOfSignal" => true,
            "DeviceSerialNumber" => true,
            "MinSupportedVersion" => true,
            "DescriptorDeviceType" => true,
            "DeviceAdvertisingName" => true,
            _ => false,
        };
    }

    /// <summary>
    /// Returns an empty string instead of throwing for a value outside the sixteen members. Callers
    /// must use IsDefinedFast to tell an unknown value apart.
    /// </summary>
    public static string GetNameFast(this DeviceProperties e)
    {
        return e switch
        {
            DeviceProperties.STMVersion => "STMVersion",
            DeviceProperties.NRFVersion => "NRFVersion",
            DeviceProperties.STMRevision => "STMRevision",
            DeviceProperties.NRFRevision => "NRFRevision",
            DeviceProperties.DeviceStatus => "DeviceStatus",
            DeviceProperties.DeviceOffline => "DeviceOffline",
            DeviceProperties.DeviceAddress => "DeviceAddress",
            DeviceProperties.NRFDeviceType => "NRFDeviceType",
            DeviceProperties.BootloaderMode => "BootloaderMode",
            DeviceProperties.DescriptorName => "DescriptorName",
            DeviceProperties.ManufactoryInfo => "ManufactoryInfo",
            DeviceProperties.QualityOfSignal => "QualityOfSignal",
            DeviceProperties.DeviceSerialNumber => "DeviceSerialNumber",
            DeviceProperties.MinSupportedVersion => "MinSupportedVersion",
            DeviceProperties.DescriptorDeviceType => "DescriptorDeviceType",
            DeviceProperties.DeviceAdvertisingName => "DeviceAdvertisingName",
            _ => ""
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining
        | MethodImplOptions.AggressiveOptimization)]
    public static DeviceProperties ToEnum(this int self) => Unsafe.As<int, DeviceProperties>(ref self);

    [MethodImpl(MethodImplOptions.AggressiveInlining
        | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this DeviceProperties self) => Unsafe.As<DeviceProperties, int>(ref self);
}
