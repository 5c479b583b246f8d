/*
 * Switch- and table-based helpers for DfuType that avoid Enum reflection: names and values as
 * shared arrays, membership tests for enum, int and string input, name lookup, bit tests and
 * unchecked int conversions. Every list repeats the same three members, and Count returns a
 * hard-coded 3 that must match them.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public static class DfuTypeExtensions {

    private static readonly string[] EnumerationNames = ["Bootloader", "SoftDevice", "Application"];
    private static readonly DfuType[] EnumerationValues = [DfuType.Bootloader, DfuType.SoftDevice, DfuType.Application];

    public static int Count() {
        return 3;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this DfuType e, DfuType flag) {
        // Subset test: with e=0b101 and flag=0b100, 0b101 & 0b100 is 0b100, equal to flag, so
        // true.
        return (e & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this DfuType e, DfuType flag) {
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(DfuType* e, DfuType* flag) {
        // Reads both targets as 32-bit ints, so each pointer must address a live DfuType.
        return (*(int*)e & *(int*)flag) == *(int*)flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() {
        return EnumerationNames;
    }

    public static DfuType[] GetValuesFast() {
        // Hands out the same array instance on every call.
        return EnumerationValues;
    }

    public static bool IsDefinedFast(DfuType value) {
        return value switch {
            DfuType.Bootloader or
            DfuType.SoftDevice or
            DfuType.Application => true,
            _ => false
        };
    }

    public static bool IsDefinedFast(int value) {
        return IsDefinedFast((DfuType)value);
    }

    public static bool IsDefinedFast(string value) {
        // Case-sensitive exact match; null and any other text fall through to false.
        return value switch {
            "Bootloader" or
            "SoftDevice" or
            "Application" => true,
            _ => false
        };
    }

    public static string GetNameFast(this DfuType e) {
        // Unlisted values give an empty string rather than throwing.
        return e switch {
            DfuType.Bootloader => "Bootloader",
            DfuType.SoftDevice => "SoftDevice",
            DfuType.Application => "Application",
            _ => ""
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static DfuType ToEnum(this int self) {
        return Unsafe.As<int, DfuType>(ref self);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this DfuType self) {
        // Reads the value's storage as int with no conversion.
        return Unsafe.As<DfuType, int>(ref self);
    }
}
