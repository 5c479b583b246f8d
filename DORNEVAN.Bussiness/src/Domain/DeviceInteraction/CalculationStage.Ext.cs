/*
 * Reflection-free helpers for CalculationStage: fixed name and value tables, switch-based
 * membership and name lookups, bitwise flag tests and raw int conversions. The arrays, Count and
 * each switch list the same five members by hand, so adding a member means editing all of them.
 * The conversions do no range check, and IsDefinedFast is the way to vet a converted value.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public static class CalculationStageExtensions {

    /// <summary>
    /// Index-aligned with EnumerationValues: position i in each array is the same member.
    /// </summary>
    private static readonly string[] EnumerationNames = ["Done", "StageWaiting", "StageReadData", "StageWriteData", "StageProcessing"];
    private static readonly CalculationStage[] EnumerationValues = [CalculationStage.Done, CalculationStage.StageWaiting, CalculationStage.StageReadData, CalculationStage.StageWriteData, CalculationStage.StageProcessing];

    public static int Count() {
        return 5;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this CalculationStage e, CalculationStage flag) {
        // True only when every bit of flag is set in e, e.g. e=0b0110 and flag=0b0010 give 0b0010,
        // which equals flag, so true; a zero flag always passes.
        return (e & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this CalculationStage e, CalculationStage flag) {
        // Both parameters are stack copies, so taking their addresses needs no fixed block.
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(CalculationStage* e, CalculationStage* flag) {
        return (*(int*)e & *(int*)flag) == *(int*)flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() {
        // Returns the shared array, not a copy, so writing into it changes every later result.
        return EnumerationNames;
    }

    public static CalculationStage[] GetValuesFast() {
        return EnumerationValues;
    }

    public static bool IsDefinedFast(CalculationStage value) {
        return value switch {
            CalculationStage.Done or
            CalculationStage.StageWaiting or
            CalculationStage.StageReadData or
            CalculationStage.StageWriteData or
            CalculationStage.StageProcessing => true,
            _ => false
        };
    }

    public static bool IsDefinedFast(int value) {
        // Casts first, so any int that is not one of the five listed members' values returns
        // false.
        return IsDefinedFast((CalculationStage)value);
    }

    public static bool IsDefinedFast(string value) {
        return value switch {
            "Done" or
            "StageWaiting" or
            "StageReadData" or
            "StageWriteData" or
            "StageProcessing" => true,
            _ => false
        };
    }

    public static string GetNameFast(this CalculationStage e) {
        return e switch {
            CalculationStage.Done => "Done",
            CalculationStage.StageWaiting => "StageWaiting",
            CalculationStage.StageReadData => "StageReadData",
            CalculationStage.StageWriteData => "StageWriteData",
            CalculationStage.StageProcessing => "StageProcessing",
            _ => ""
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static CalculationStage ToEnum(this int self) {
        // Reinterprets the int bits with no check; pair it with IsDefinedFast when the source
        // value is unknown.
        return Unsafe.As<int, CalculationStage>(ref self);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this CalculationStage self) {
        return Unsafe.As<CalculationStage, int>(ref self);
    }
}
