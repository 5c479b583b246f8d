/*
 * Classifies StageStatus values as error or cancelled, checks two to four statuses at once for
 * either outcome, and supplies the reflection-free name, membership, flag and conversion helpers
 * shared by the other enum extensions. The multi-argument checks build on each other, each
 * overload delegating to the one with one fewer argument. As elsewhere, the five members are
 * repeated in the arrays, Count and the switches and must be kept in step by hand.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public static class StageStatusExtensions {

    public static bool IsError(this StageStatus self) {
        // Uses plain equality rather than HasFlagFast, so only the exact Error value matches.
        return self == StageStatus.Error;
    }

    public static bool IsCancelled(this StageStatus self) {
        return self == StageStatus.Cancelled;
    }

    public static bool IsErrorOrCancelled(this StageStatus self) {
        return self.IsError() || self.IsCancelled();
    }

    public static bool AnyErrorOrCancelled(StageStatus arg0, StageStatus arg1) {
        // Short-circuits: (Error, Done) returns true without inspecting arg1, while (Done,
        // Waiting) checks both and returns false.
        return arg0.IsErrorOrCancelled() || arg1.IsErrorOrCancelled();
    }

    public static bool AnyErrorOrCancelled(StageStatus arg0, StageStatus arg1, StageStatus arg2) {
        // Reuses the two-argument check, then tests arg2 only if the first two are clean, e.g.
        // (Done, InProgress, Cancelled) is true because of arg2.
        return AnyErrorOrCancelled(arg0, arg1) || arg2.IsErrorOrCancelled();
    }

    public static bool AnyErrorOrCancelled(StageStatus arg0, StageStatus arg1, StageStatus arg2, StageStatus arg3) {
        // Same chaining one level deeper; arg3 is examined only when arg0 to arg2 are neither
        // Error nor Cancelled.
        return AnyErrorOrCancelled(arg0, arg1, arg2) || arg3.IsErrorOrCancelled();
    }

    private static readonly string[] EnumerationNames = ["Done", "Error", "Waiting", "Cancelled", "InProgress"];
    private static readonly StageStatus[] EnumerationValues = [StageStatus.Done, StageStatus.Error, StageStatus.Waiting, StageStatus.Cancelled, StageStatus.InProgress];

    public static int Count() {
        return 5;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this StageStatus e, StageStatus flag) {
        // True when every bit of flag is set in e; a zero flag always passes.
        return (e & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this StageStatus e, StageStatus flag) {
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(StageStatus* e, StageStatus* flag) {
        return (*(int*)e & *(int*)flag) == *(int*)flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() {
        return EnumerationNames;
    }

    public static StageStatus[] GetValuesFast() {
        // Returns the shared array instance, so writing into it changes it for all callers.
        return EnumerationValues;
    }

    public static bool IsDefinedFast(StageStatus value) {
        return value switch {
            StageStatus.Done or
            StageStatus.Error or
            StageStatus.Waiting or
            StageStatus.Cancelled or
            StageStatus.InProgress => true,
            _ => false
        };
    }

    public static bool IsDefinedFast(int value) {
        return IsDefinedFast((StageStatus)value);
    }

    public static bool IsDefinedFast(string value) {
        return value switch {
            "Done" or
            "Error" or
            "Waiting" or
            "Cancelled" or
            "InProgress" => true,
            _ => false
        };
    }

    public static string GetNameFast(this StageStatus e) {
        // Unlisted values yield an empty string.
        return e switch {
            StageStatus.Done => "Done",
            StageStatus.Error => "Error",
            StageStatus.Waiting => "Waiting",
            StageStatus.Cancelled => "Cancelled",
            StageStatus.InProgress => "InProgress",
            _ => ""
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static StageStatus ToEnum(this int self) {
        return Unsafe.As<int, StageStatus>(ref self);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this StageStatus self) {
        return Unsafe.As<StageStatus, int>(ref self);
    }
}
