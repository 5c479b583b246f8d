/*
 * Constant-time helpers for FlashClassicStage in place of Enum reflection: shared name and value
 * arrays, membership tests for enum, int and string input, name lookup, bitwise flag tests and raw
 * int casts. The six members appear in the same order in both arrays, in Count's constant and in
 * every switch, so adding or renaming a member means editing each list together. Nothing here
 * checks range except IsDefinedFast, and the string test matches only exact, case-sensitive member
 * names.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;

public static class FlashClassicStageExtensions {

    /// <summary>
    /// Entry i names the member at index i of EnumerationValues.
    /// </summary>
    private static readonly string[] EnumerationNames = ["StageSync", "StageReboot", "StageWriteCrc", "StageWriteData", "StageEraseFlash", "StageJumpToBootloader"];
    private static readonly FlashClassicStage[] EnumerationValues = [FlashClassicStage.StageSync, FlashClassicStage.StageReboot, FlashClassicStage.StageWriteCrc, FlashClassicStage.StageWriteData, FlashClassicStage.StageEraseFlash, FlashClassicStage.StageJumpToBootloader];

    public static int Count() {
        return 6;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this FlashClassicStage e, FlashClassicStage flag) {
        // Succeeds only if flag's bits are a subset of e's: 0b011 & 0b010 = 0b010 passes, 0b001 &
        // 0b010 = 0 fails; a zero flag passes for any e.
        return (e & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this FlashClassicStage e, FlashClassicStage flag) {
        // Points at the parameter copies on the stack, so no pinning is needed.
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(FlashClassicStage* e, FlashClassicStage* flag) {
        return (*(int*)e & *(int*)flag) == *(int*)flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() {
        // Callers get the backing array itself, and modifying it alters the table for everyone.
        return EnumerationNames;
    }

    public static FlashClassicStage[] GetValuesFast() {
        return EnumerationValues;
    }

    public static bool IsDefinedFast(FlashClassicStage value) {
        return value switch {
            FlashClassicStage.StageSync or
            FlashClassicStage.StageReboot or
            FlashClassicStage.StageWriteCrc or
            FlashClassicStage.StageWriteData or
            FlashClassicStage.StageEraseFlash or
            FlashClassicStage.StageJumpToBootloader => true,
            _ => false
        };
    }

    public static bool IsDefinedFast(int value) {
        // Any int is accepted; values outside the six members give false rather than throwing.
        return IsDefinedFast((FlashClassicStage)value);
    }

    public static bool IsDefinedFast(string value) {
        return value switch {
            "StageSync" or
            "StageReboot" or
            "StageWriteCrc" or
            "StageWriteData" or
            "StageEraseFlash" or
            "StageJumpToBootloader" => true,
            _ => false
        };
    }

    public static string GetNameFast(this FlashClassicStage e) {
        return e switch {
            FlashClassicStage.StageSync => "StageSync",
            FlashClassicStage.StageReboot => "StageReboot",
            FlashClassicStage.StageWriteCrc => "StageWriteCrc",
            FlashClassicStage.StageWriteData => "StageWriteData",
            FlashClassicStage.StageEraseFlash => "StageEraseFlash",
            FlashClassicStage.StageJumpToBootloader => "StageJumpToBootloader",
            _ => ""
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static FlashClassicStage ToEnum(this int self) {
        // Bit-for-bit reinterpretation, so an out-of-range int produces a FlashClassicStage for
        // which GetNameFast returns an empty string.
        return Unsafe.As<int, FlashClassicStage>(ref self);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this FlashClassicStage self) {
        return Unsafe.As<FlashClassicStage, int>(ref self);
    }
}
