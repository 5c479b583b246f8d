/*
 * Maps StageResult onto StageStatus and adds the same reflection-free helpers used for the other
 * enums: parallel name and value arrays, membership and name lookups, bit tests and raw int
 * conversion. ToStageStatus covers the three members explicitly and rejects anything else, so a
 * new member needs a mapping arm as well as updates to the arrays, Count and the switches.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public static class StageResultExtensions {

    /// <summary>
    /// Failure becomes Error, Interrupted becomes Cancelled and Success becomes Done; an unlisted
    /// value, such as one made by ToEnum from an arbitrary int, throws InvalidOperationException.
    /// </summary>
    public static StageStatus ToStageStatus(this StageResult self) 
        => self switch {
            StageResult.Failure => StageStatus.Error,
            StageResult.Interrupted => StageStatus.Cancelled,
            StageResult.Success => StageStatus.Done,
            _ => throw new InvalidOperationException("Invalid value")
        };

    /// <summary>
    /// Kept in the same order as EnumerationValues so the indices line up.
    /// </summary>
    private static readonly string[] EnumerationNames = ["Success", "Failure", "Interrupted"];
    private static readonly StageResult[] EnumerationValues = [StageResult.Success, StageResult.Failure, StageResult.Interrupted];

    public static int Count() {
        return 3;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this StageResult e, StageResult flag) {
        // For example, e=0b11 and flag=0b01 give 0b11 & 0b01 = 0b01, equal to flag, so true; a
        // flag of 0 always passes.
        return (e & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this StageResult e, StageResult flag) {
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(StageResult* e, StageResult* flag) {
        return (*(int*)e & *(int*)flag) == *(int*)flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() {
        return EnumerationNames;
    }

    public static StageResult[] GetValuesFast() {
        // Shared array, so callers must not write into it.
        return EnumerationValues;
    }

    public static bool IsDefinedFast(StageResult value) {
        return value switch {
            StageResult.Success or
            StageResult.Failure or
            StageResult.Interrupted => true,
            _ => false
        };
    }

    public static bool IsDefinedFast(int value) {
        // Unlisted ints cast without error, then fail the switch and return false.
        return IsDefinedFast((StageResult)value);
    }

    public static bool IsDefinedFast(string value) {
        return value switch {
            "Success" or
            "Failure" or
            "Interrupted" => true,
            _ => false
        };
    }

    /// <summary>
    /// Returns an empty string for unlisted values, unlike ToStageStatus, which throws.
    /// </summary>
    public static string GetNameFast(this StageResult e) {
        return e switch {
            StageResult.Success => "Success",
            StageResult.Failure => "Failure",
            StageResult.Interrupted => "Interrupted",
            _ => ""
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static StageResult ToEnum(this int self) {
        return Unsafe.As<int, StageResult>(ref self);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this StageResult self) {
        return Unsafe.As<StageResult, int>(ref self);
    }
}
