/*
 * Gives three enums, DeviceStatusDesc, DeviceCaps and DeviceAdvancedOptionsCaps, reflection-free
 * helpers, each enum in its own static class with the same set of members. Each class has
 * hard-coded name and value tables kept in the same order, a member count, bitwise flag tests,
 * defined-value checks for enum, int and string input, name lookup and raw int conversions. The
 * classes share no state, and their methods can be called in any order. DeviceStatusDesc maps each
 * value to one name. The two caps enums build a name by testing every flag and joining the names
 * of the set flags with semicolons.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

/// <summary>
/// Treats DeviceStatusDesc as single states: GetNameFast maps exact values only, so a combination
/// of members gets an empty name.
/// </summary>
public static class DeviceStatusDescExtensions {
	/// <summary>
	/// Index i names the value at index i of EnumerationValues; GetNamesFast hands out this array
	/// itself, so writing into it changes what every later caller sees.
	/// </summary>
	static readonly string[] EnumerationNames = [
		"Success",
		"NotStarted",
		"DiscoveryFailure",
		"ConnectionFailure",
	];

	static readonly DeviceStatusDesc[] EnumerationValues = [
		DeviceStatusDesc.Success,
		DeviceStatusDesc.NotStarted,
		DeviceStatusDesc.DiscoveryFailure,
		DeviceStatusDesc.ConnectionFailure,
	];


	/// <summary>
	/// Hard-coded to the table length; adding a member means updating this count, both arrays and
	/// every switch below.
	/// </summary>
	public static int Count()
		=> 4;

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static bool HasFlagFast(this DeviceStatusDesc e, DeviceStatusDesc flag)
		=> (e & flag) == flag;

	/// <summary>
	/// Copies both arguments into locals so the pointer overload can take their addresses.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static unsafe bool HasFlagFastUnsafe(this DeviceStatusDesc e, DeviceStatusDesc flag)
		=> HasFlagFastUnsafe(&e, &flag);

	/// <summary>
	/// Reads each value as a 32-bit int through its pointer, which gives the same answer as
	/// HasFlagFast only while the enum is four bytes wide.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static unsafe bool HasFlagFastUnsafe(DeviceStatusDesc* e, DeviceStatusDesc* flag)
		=> (((int*)e)[0] & ((int*)flag)[0]) == ((int*)flag)[0];

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static string[] GetNamesFast()
		=> EnumerationNames;

	public static DeviceStatusDesc[] GetValuesFast() => EnumerationValues;

	public static bool IsDefinedFast(DeviceStatusDesc value)
		=> value switch {
			DeviceStatusDesc.Success          => true,
			DeviceStatusDesc.NotStarted       => true,
			DeviceStatusDesc.DiscoveryFailure => true,
			DeviceStatusDesc.ConnectionFailure=> true,
			_ => false
		};

	/// <summary>
	/// The cast accepts any int, so the switch alone decides; an int that matches no member returns
	/// false.
	/// </summary>
	public static bool IsDefinedFast(int value)
		=> IsDefinedFast((DeviceStatusDesc)value);

	/// <summary>
	/// Exact, case-sensitive comparison; null and unknown names both return false.
	/// </summary>
	public static bool IsDefinedFast(string value)
		=> (value) switch {
			"Success"          => true,
			"NotStarted"       => true,
			"DiscoveryFailure" => true,
			"ConnectionFailure"=> true,
			null               => false,
			_ => false
		};

	public static string GetNameFast(this DeviceStatusDesc e)
		=> (e) switch {
			DeviceStatusDesc.Success          => "Success",
			DeviceStatusDesc.NotStarted       => "NotStarted",
			DeviceStatusDesc.DiscoveryFailure => "DiscoveryFailure",
			DeviceStatusDesc.ConnectionFailure=> "ConnectionFailure",
			_ => ""
		};

	/// <summary>
	/// Reinterprets the bits with no range check, so the result may name no member; test it with
	/// IsDefinedFast when the number comes from outside.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static DeviceStatusDesc ToEnum(this int self)
		=> Unsafe.As<int, DeviceStatusDesc>(ref self);

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static int ToUnderlying(this DeviceStatusDesc self)
		=> Unsafe.As<DeviceStatusDesc, int>(ref self);
}

/// <summary>
/// Same helpers for DeviceCaps, except that GetNameFast treats the value as flags and lists every
/// member it contains.
/// </summary>
public static class DeviceCapsExtensions {
	static readonly string[] EnumerationNames = [
		"NoCaps",
		"Settings",
		"KeyCalculation",
		"AdvancedOptions",
		"KeyCalculationLearningMode",
	];

	static readonly DeviceCaps[] EnumerationValues = [
		DeviceCaps.NoCaps,
		DeviceCaps.Settings,
		DeviceCaps.KeyCalculation,
		DeviceCaps.AdvancedOptions,
		DeviceCaps.KeyCalculationLearningMode,
	];


	/// <summary>
	/// Counts members, not set bits; keep it in step with the arrays and switches.
	/// </summary>
	public static int Count()
		=> 5;

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static bool HasFlagFast(this DeviceCaps e, DeviceCaps flag)
		=> (e & flag) == flag;

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static unsafe bool HasFlagFastUnsafe(this DeviceCaps e, DeviceCaps flag)
		=> HasFlagFastUnsafe(&e, &flag);

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static unsafe bool HasFlagFastUnsafe(DeviceCaps* e, DeviceCaps* flag)
		=> (((int*)e)[0] & ((int*)flag)[0]) == ((int*)flag)[0];

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static string[] GetNamesFast()
		=> EnumerationNames;

	public static DeviceCaps[] GetValuesFast() => EnumerationValues;

	/// <summary>
	/// Only exact member values pass, so a combined value that equals no single member returns
	/// false, even though GetNameFast can still list its parts.
	/// </summary>
	public static bool IsDefinedFast(DeviceCaps value)
		=> value switch {
			DeviceCaps.NoCaps                 => true,
			DeviceCaps.Settings               => true,
			DeviceCaps.KeyCalculation         => true,
			DeviceCaps.AdvancedOptions        => true,
			DeviceCaps.KeyCalculationLearningMode => true,
			_ => false
		};

	public static bool IsDefinedFast(int value)
		=> IsDefinedFast((DeviceCaps)value);
	public static bool IsDefinedFast(string value)
		=> (value) switch {
			"NoCaps"                 => true,
			"Settings"               => true,
			"KeyCalculation"         => true,
			"AdvancedOptions"        => true,
			"KeyCalculationLearningMode" => true,
			null                     => false,
			_ => false
		};

	/// <summary>
	/// Tests each member in table order and, when all of its bits are present, appends its name and
	/// a semicolon, so a combined value lists every part and ends with a semicolon. A member whose
	/// value is zero passes HasFlagFast for any input and is appended every time; an input that
	/// holds no member gives an empty string.
	/// </summary>
	public static string GetNameFast(this DeviceCaps e) {
		var b = new StringBuilder();
		if (e.HasFlagFast(DeviceCaps.NoCaps))
			b.Append("NoCaps;");
		if (e.HasFlagFast(DeviceCaps.Settings))
			b.Append("Settings;");
		if (e.HasFlagFast(DeviceCaps.KeyCalculation))
			b.Append("KeyCalculation;");
		if (e.HasFlagFast(DeviceCaps.AdvancedOptions))
			b.Append("AdvancedOptions;");
		if (e.HasFlagFast(DeviceCaps.KeyCalculationLearningMode))
			b.Append("KeyCalculationLearningMode;");
		return b.ToString();
	}

	/// <summary>
	/// No range check, so combined flag values and unknown bits pass through unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static DeviceCaps ToEnum(this int self)
		=> Unsafe.As<int, DeviceCaps>(ref self);

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static int ToUnderlying(this DeviceCaps self)
		=> Unsafe.As<DeviceCaps, int>(ref self);
}

/// <summary>
/// Same helpers for DeviceAdvancedOptionsCaps, and again GetNameFast is built from flag tests
/// rather than an exact-value switch.
/// </summary>
public static class DeviceAdvancedOptionsCapsExtensions {
	/// <summary>
	/// Index i names the member at index i of EnumerationValues; when adding entries, keep both
	/// lists in the same order.
	/// </summary>
	static readonly string[] EnumerationNames = [
		"NoCaps",
		"DFUMode",
		"ServiceMode",
		"PanicButton",
		"LearningMode",
		"SirenPairing",
		"TorBtPairing",
		"PhonesPairing",
		"KeyFobsPairing",
		"ModernPairinig",
		"ResetAllSettings",
		"ResetUserSettings",
		"UserWarningButton",
		"UserAlternativeServiceButton",
	];

	static readonly DeviceAdvancedOptionsCaps[] EnumerationValues = [
		DeviceAdvancedOptionsCaps.NoCaps,
		DeviceAdvancedOptionsCaps.DFUMode,
		DeviceAdvancedOptionsCaps.ServiceMode,
		DeviceAdvancedOptionsCaps.PanicButton,
		DeviceAdvancedOptionsCaps.LearningMode,
		DeviceAdvancedOptionsCaps.SirenPairing,
		DeviceAdvancedOptionsCaps.TorBtPairing,
		DeviceAdvancedOptionsCaps.PhonesPairing,
		DeviceAdvancedOptionsCaps.KeyFobsPairing,
		DeviceAdvancedOptionsCaps.ModernPairinig,
		DeviceAdvancedOptionsCaps.ResetAllSettings,
		DeviceAdvancedOptionsCaps.ResetUserSettings,
		DeviceAdvancedOptionsCaps.UserWarningButton,
		DeviceAdvancedOptionsCaps.UserAlternativeServiceButton,
	];


	/// <summary>
	/// Fourteen, matching both tables by hand; it is not computed from them.
	/// </summary>
	public static int Count()
		=> 14;

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static bool HasFlagFast(this DeviceAdvancedOptionsCaps e, DeviceAdvancedOptionsCaps flag)
		=> (e & flag) == flag;

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static unsafe bool HasFlagFastUnsafe(this DeviceAdvancedOptionsCaps e, DeviceAdvancedOptionsCaps flag)
		=> HasFlagFastUnsafe(&e, &flag);

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static unsafe bool HasFlagFastUnsafe(DeviceAdvancedOptionsCaps* e, DeviceAdvancedOptionsCaps* flag)
		=> (((int*)e)[0] & ((int*)flag)[0]) == ((int*)flag)[0];

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static string[] GetNamesFast()
		=> EnumerationNames;

	public static DeviceAdvancedOptionsCaps[] GetValuesFast() => EnumerationValues;

	/// <summary>
	/// Lists each member explicitly; a combined flag value that equals no member returns false.
	/// </summary>
	public static bool IsDefinedFast(DeviceAdvancedOptionsCaps value)
		=> value switch {
			DeviceAdvancedOptionsCaps.NoCaps                   => true,
			DeviceAdvancedOptionsCaps.DFUMode                  => true,
			DeviceAdvancedOptionsCaps.ServiceMode              => true,
			DeviceAdvancedOptionsCaps.PanicButton              => true,
			DeviceAdvancedOptionsCaps.LearningMode             => true,
			DeviceAdvancedOptionsCaps.SirenPairing             => true,
			DeviceAdvancedOptionsCaps.TorBtPairing             => true,
			DeviceAdvancedOptionsCaps.PhonesPairing            => true,
			DeviceAdvancedOptionsCaps.KeyFobsPairing           => true,
			DeviceAdvancedOptionsCaps.ModernPairinig           => true,
			DeviceAdvancedOptionsCaps.ResetAllSettings         => true,
			DeviceAdvancedOptionsCaps.ResetUserSettings        => true,
			DeviceAdvancedOptionsCaps.UserWarningButton        => true,
			DeviceAdvancedOptionsCaps.UserAlternativeServiceButton=> true,
			_ => false
		};

	public static bool IsDefinedFast(int value)
		=> IsDefinedFast((DeviceAdvancedOptionsCaps)value);
	/// <summary>
	/// Accepts only the exact spellings in the table, with case; a semicolon-ended string from
	/// GetNameFast such as "DFUMode;" returns false.
	/// </summary>
	public static bool IsDefinedFast(string value)
		=> (value) switch {
			"NoCaps"                   => true,
			"DFUMode"                  => true,
			"ServiceMode"              => true,
			"PanicButton"              => true,
			"LearningMode"             => true,
			"SirenPairing"             => true,
			"TorBtPairing"             => true,
			"PhonesPairing"            => true,
			"KeyFobsPairing"           => true,
			"ModernPairinig"           => true,
			"ResetAllSettings"         => true,
			"ResetUserSettings"        => true,
			"UserWarningButton"        => true,
			"UserAlternativeServiceButton"=> true,
			null                       => false,
			_ => false
		};

	/// <summary>
	/// Builds the name flag by flag like the DeviceCaps version: the names of all contained members
	/// in table order, each followed by a semicolon.
	/// </summary>
	public static string GetNameFast(this DeviceAdvancedOptionsCaps e) {
		var b = new StringBuilder();
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.NoCaps))
			b.Append("NoCaps;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.DFUMode))
			b.Append("DFUMode;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.ServiceMode))
			b.Append("ServiceMode;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.PanicButton))
			b.Append("PanicButton;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.LearningMode))
			b.Append("LearningMode;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.SirenPairing))
			b.Append("SirenPairing;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.TorBtPairing))
			b.Append("TorBtPairing;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.PhonesPairing))
			b.Append("PhonesPairing;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.KeyFobsPairing))
			b.Append("KeyFobsPairing;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.ModernPairinig))
			b.Append("ModernPairinig;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.ResetAllSettings))
			b.Append("ResetAllSettings;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.ResetUserSettings))
			b.Append("ResetUserSettings;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.UserWarningButton))
			b.Append("UserWarningButton;");
		if (e.HasFlagFast(DeviceAdvancedOptionsCaps.UserAlternativeServiceButton))
			b.Append("UserAlternativeServiceButton;");
		return b.ToString();
	}

	/// <summary>
	/// No range check; the bits come back as a DeviceAdvancedOptionsCaps whether or not they form
	/// known flags.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static DeviceAdvancedOptionsCaps ToEnum(this int self)
		=> Unsafe.As<int, DeviceAdvancedOptionsCaps>(ref self);

	/// <summary>
	/// Raw int value; the inverse of ToEnum.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static int ToUnderlying(this DeviceAdvancedOptionsCaps self)
		=> Unsafe.As<DeviceAdvancedOptionsCaps, int>(ref self);
}
