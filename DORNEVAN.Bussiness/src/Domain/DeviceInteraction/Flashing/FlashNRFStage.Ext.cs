/*
 * Reflection-free lookup and conversion helpers for FlashNRFStage, driven by two parallel arrays
 * and switch expressions that each list the same three members. Count returns a fixed 3, so the
 * arrays, the constant and all three switches have to change together when the enum does. Flag
 * tests use plain bit masking, and the int conversions reinterpret raw storage without checks.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;

public static class FlashNRFStageExtensions {

    private static readonly string[] EnumerationNames = ["StageFirmwareUpload", "StageDFUInitialization", "StageBootloaderEnabling"];
    private static readonly FlashNRFStage[] EnumerationValues = [FlashNRFStage.StageFirmwareUpload, FlashNRFStage.StageDFUInitialization, FlashNRFStage.StageBootloaderEnabling];

    public static int Count() {
        return 3;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this FlashNRFStage e, FlashNRFStage flag) {
        // Example: e=0b110 and flag=0b010 give 0b010, equal to flag, so true; flag=0b001 gives 0,
        // so false.
        return (e & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this FlashNRFStage e, FlashNRFStage flag) {
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(FlashNRFStage* e, FlashNRFStage* flag) {
        // Dereferences both pointers as int, so they must point to valid FlashNRFStage storage.
        return (*(int*)e & *(int*)flag) == *(int*)flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() {
        return EnumerationNames;
    }

    public static FlashNRFStage[] GetValuesFast() {
        // Returns the static array directly, so its contents must not be written.
        return EnumerationValues;
    }

    public static bool IsDefinedFast(FlashNRFStage value) {
        return value switch {
            FlashNRFStage.StageFirmwareUpload or
            FlashNRFStage.StageDFUInitialization or
            FlashNRFStage.StageBootloaderEnabling => true,
            _ => false
        };
    }

    public static bool IsDefinedFast(int value) {
        // The cast never fails; membership is decided by the enum switch.
        return IsDefinedFast((FlashNRFStage)value);
    }

    public static bool IsDefinedFast(string value) {
        // Exact, case-sensitive match; a null string falls to the discard arm and yields false.
        return value switch {
            "StageFirmwareUpload" or
            "StageDFUInitialization" or
            "StageBootloaderEnabling" => true,
            _ => false
        };
    }

    public static string GetNameFast(this FlashNRFStage e) {
        return e switch {
            FlashNRFStage.StageFirmwareUpload => "StageFirmwareUpload",
            FlashNRFStage.StageDFUInitialization => "StageDFUInitialization",
            FlashNRFStage.StageBootloaderEnabling => "StageBootloaderEnabling",
            _ => ""
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static FlashNRFStage ToEnum(this int self) {
        // No range check is done; IsDefinedFast(self) tells whether the result is a listed member.
        return Unsafe.As<int, FlashNRFStage>(ref self);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this FlashNRFStage self) {
        return Unsafe.As<FlashNRFStage, int>(ref self);
    }
}
