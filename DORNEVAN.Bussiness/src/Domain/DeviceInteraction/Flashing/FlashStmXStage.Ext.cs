/*
 * Provides FlashStmXStage with reflection-free name tables, membership checks for enum, int and
 * string forms, name lookup, flag tests and unchecked int conversion. The three members are
 * written out by hand in both arrays, in Count and in each switch, in the same order in the two
 * arrays, so the enum and this class must be edited in step.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;

public static class FlashStmXStageExtensions {

    /// <summary>
    /// Paired by index with EnumerationValues, e.g. the second name goes with the second value.
    /// </summary>
    private static readonly string[] EnumerationNames = ["StageReboot", "StageWritingBootRecord", "StageInstallingFirmware"];
    private static readonly FlashStmXStage[] EnumerationValues = [FlashStmXStage.StageReboot, FlashStmXStage.StageWritingBootRecord, FlashStmXStage.StageInstallingFirmware];

    public static int Count() {
        return 3;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this FlashStmXStage e, FlashStmXStage flag) {
        // Tests that all bits of flag are present in e; an empty flag always yields true.
        return (e & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this FlashStmXStage e, FlashStmXStage flag) {
        // The addresses of by-value parameters are stack locations, so the pointers stay valid for
        // the call.
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(FlashStmXStage* e, FlashStmXStage* flag) {
        return (*(int*)e & *(int*)flag) == *(int*)flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() {
        // No copy is made, so the same array is handed to every caller.
        return EnumerationNames;
    }

    public static FlashStmXStage[] GetValuesFast() {
        return EnumerationValues;
    }

    public static bool IsDefinedFast(FlashStmXStage value) {
        return value switch {
            FlashStmXStage.StageReboot or
            FlashStmXStage.StageWritingBootRecord or
            FlashStmXStage.StageInstallingFirmware => true,
            _ => false
        };
    }

    public static bool IsDefinedFast(int value) {
        return IsDefinedFast((FlashStmXStage)value);
    }

    public static bool IsDefinedFast(string value) {
        return value switch {
            "StageReboot" or
            "StageWritingBootRecord" or
            "StageInstallingFirmware" => true,
            _ => false
        };
    }

    public static string GetNameFast(this FlashStmXStage e) {
        // Values not listed map to an empty string instead of throwing.
        return e switch {
            FlashStmXStage.StageReboot => "StageReboot",
            FlashStmXStage.StageWritingBootRecord => "StageWritingBootRecord",
            FlashStmXStage.StageInstallingFirmware => "StageInstallingFirmware",
            _ => ""
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static FlashStmXStage ToEnum(this int self) {
        return Unsafe.As<int, FlashStmXStage>(ref self);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this FlashStmXStage self) {
        // Reads the stored bits as int, the same view the pointer overloads take.
        return Unsafe.As<FlashStmXStage, int>(ref self);
    }
}
