/*
 * Defines the capability bit flags a device can report and the immutable response that pairs them
 * with advanced-option flags. It also defines a query with no data that asks for those flags
 * through the mediator; its handler answers with a Result that wraps the response. The helper
 * class answers flag tests, name and value lists, and whether a value is defined. It does this
 * with hand-written switches and cached arrays rather than reflection-based Enum calls.
 */
using System.Runtime.CompilerServices;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

/// <summary>
/// Bit flags, so a device can hold several capabilities at once; NoCaps is the empty set and each
/// of the four capability values owns a single bit.
/// </summary>
[Flags]
public enum DeviceCaps
{
    NoCaps = 0,
    Settings = (1 << 0),
    KeyCalculation = (1 << 1),
    AdvancedOptions = (1 << 2),
    KeyCalculationLearningMode = (1<<3),
    /// <summary>
    /// Count is not among the names or values listed by DeviceCapsExtensions; it matches the five
    /// entries those tables hold.
    /// </summary>
    [SkipEnum]
    Count = 5
}

public sealed class DeviceCapabilitiesResponse
{
    /// <summary>
    /// Shared instance for the empty answer, with neither basic nor advanced capabilities set.
    /// </summary>
    public static DeviceCapabilitiesResponse NoCaps { get; } =
        new DeviceCapabilitiesResponse(DeviceCaps.NoCaps, DeviceAdvancedOptionsCaps.NoCaps);
        
    public readonly DeviceCaps Caps;
    public readonly DeviceAdvancedOptionsCaps AdvancedOptions;
        
    public DeviceCapabilitiesResponse(DeviceCaps caps, DeviceAdvancedOptionsCaps advancedOptions)
    {
        Caps = caps;
        AdvancedOptions = advancedOptions;
    }
}

/// <summary>
/// Carries no data; the private constructor leaves Default as the only instance, so every
/// capabilities query sends this same object.
/// </summary>
public sealed class DeviceCapabilitiesRequest : IQuery<Result<DeviceCapabilitiesResponse>>
{
    public static DeviceCapabilitiesRequest Default { get; } = new DeviceCapabilitiesRequest();
        
    private DeviceCapabilitiesRequest() { }
}

public static class DeviceCapsExtensions
{
    /// <summary>
    /// Parallel to EnumerationValues: index i of each array names and holds the same member. Both
    /// arrays are returned as they are, so a caller who writes into one changes it for every later
    /// caller.
    /// </summary>
    private static readonly string[] EnumerationNames = new string[] { "NoCaps", "Settings", "KeyCalculation", "AdvancedOptions", "KeyCalculationLearningMode" };
    private static readonly DeviceCaps[] EnumerationValues = new DeviceCaps[] { DeviceCaps.NoCaps, DeviceCaps.Settings, DeviceCaps.KeyCalculation, DeviceCaps.AdvancedOptions, DeviceCaps.KeyCalculationLearningMode };
    public static int Count() => 5;
    /// <summary>
    /// True only when every bit of flag is also set in e; a flag of NoCaps (zero) therefore always
    /// matches.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagFast(this DeviceCaps e, DeviceCaps flag) => (e & flag) == flag;
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static unsafe bool HasFlagFastUnsafe(this DeviceCaps e, DeviceCaps flag)
    {
        // Takes the addresses of the two by-value parameters and forwards to the pointer overload,
        // so the caller's variables are not touched.
        return HasFlagFastUnsafe(&e, &flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(DeviceCaps* e, DeviceCaps* flag)
    {
        // Reads both values as 32-bit ints, which fits DeviceCaps because it declares no other
        // underlying type; the test is the same as HasFlagFast.
        return ((*(int*)e) & (*(int*)flag)) == (*(int*)flag);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast()
    {
        return EnumerationNames;
    }

    public static DeviceCaps[] GetValuesFast()
    {
        return EnumerationValues;
    }

    public static bool IsDefinedFast(DeviceCaps value)
    {
        // Matches only single named members, so a combination such as Settings | KeyCalculation
        // (3) returns false, as does the Count value 5.
        switch (value)
        {
            case DeviceCaps.NoCaps: return true;
            case DeviceCaps.Settings: return true;
            case DeviceCaps.KeyCalculation: return true;
            case DeviceCaps.AdvancedOptions: return true;
            case DeviceCaps.KeyCalculationLearningMode: return true;
            default: return false;
        }
    }

    public static bool IsDefinedFast(int value)
    {
        // The cast never fails, so any int is accepted and judged by the switch above.
        return IsDefinedFast((DeviceCaps)value);
    }

    public static bool IsDefinedFast(string value)
    {
        // The switch compares strings exactly and case-sensitively, so "settings" returns false.
        switch (value)
        {
	        case "NoCaps": return true;
	        case "Settings": return true;
	        case "KeyCalculation": return true;
	        case "AdvancedOptions": return true;
	        case "KeyCalculationLearningMode": return true;
            case null: return false;
            default: return false;
        }
    }

    public static String GetNameFast(this DeviceCaps e)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        // Because NoCaps is zero, HasFlagFast always passes it and every result starts with
        // "NoCaps;"; Settings | KeyCalculation gives "NoCaps;Settings;KeyCalculation;", with a
        // semicolon after the last name too.
        if (HasFlagFast(e, DeviceCaps.NoCaps))
            sb.Append("NoCaps;");
        if (HasFlagFast(e, DeviceCaps.Settings))
            sb.Append("Settings;");
        if (HasFlagFast(e, DeviceCaps.KeyCalculation))
            sb.Append("KeyCalculation;");
        if (HasFlagFast(e, DeviceCaps.AdvancedOptions))
            sb.Append("AdvancedOptions;");
        if (HasFlagFast(e, DeviceCaps.KeyCalculationLearningMode))
            sb.Append("KeyCalculationLearningMode;");
        return sb.ToString();
    }

    /// <summary>
    /// Reinterprets the int's bits as DeviceCaps with no range check, so undefined values pass
    /// through unchanged; ToUnderlying is the exact inverse.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static DeviceCaps ToEnum(this int self) => Unsafe.As<int, DeviceCaps>(ref self);
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static int ToUnderlying(this DeviceCaps self) => Unsafe.As<DeviceCaps, int>(ref self);
}
