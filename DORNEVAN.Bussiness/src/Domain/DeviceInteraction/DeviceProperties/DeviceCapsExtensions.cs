/*
 * Fast helpers for the six-member DeviceCaps flags enum, working the same way as the other
 * extension classes here: bit tests, name and value arrays, switch-based membership checks and a
 * semicolon-joined list of set members.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties
{
	public static class DeviceCapsExtensions
	{
		/// <summary>
		/// Must be updated by hand alongside both arrays and each switch.
		/// </summary>
		public static int Count() => 6;

		/// <summary>
		/// Passes only when every bit of flag is set in e; for a zero flag the AND is zero and the
		/// test passes.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static bool HasFlagFast(this DeviceCaps e, DeviceCaps flag) => (e & flag) == flag;

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static unsafe bool HasFlagFastUnsafe(this DeviceCaps e, DeviceCaps flag) => HasFlagFastUnsafe(&e, &flag);

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static unsafe bool HasFlagFastUnsafe(DeviceCaps* e, DeviceCaps* flag) => ((*(int*)e) & (*(int*)flag)) == (*(int*)flag);

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static string[] GetNamesFast() => EnumerationNames;

		public static DeviceCaps[] GetValuesFast() => EnumerationValues;

		/// <summary>
		/// Combined capability values, such as Settings | KeyCalculation, return false unless they
		/// equal one listed member.
		/// </summary>
		public static bool IsDefinedFast(DeviceCaps value) => value switch
		{
			DeviceCaps.NoCaps => true,
			DeviceCaps.Settings => true,
			DeviceCaps.KeyCalculation => true,
			DeviceCaps.AdvancedOptions => true,
			DeviceCaps.SupportsDescriptionConfig => true,
			DeviceCaps.KeyCalculationLearningMode => true,
			_ => false,
		};

		public static bool IsDefinedFast(int value) => IsDefinedFast((DeviceCaps)value);

		/// <summary>
		/// Matches member names exactly and case-sensitively.
		/// </summary>
		public static bool IsDefinedFast(string value) => value switch
		{
			"NoCaps" => true,
			"Settings" => true,
			"KeyCalculation" => true,
			"AdvancedOptions" => true,
			"SupportsDescriptionConfig" => true,
			"KeyCalculationLearningMode" => true,
			_ => false
		};

		/// <summary>
		/// Appends the name and a semicolon for each member whose bits are all present, in
		/// declaration order. If Settings and AdvancedOptions are distinct bits, Settings |
		/// AdvancedOptions yields "Settings;AdvancedOptions;", preceded by "NoCaps;" when NoCaps is
		/// zero.
		/// </summary>
		public static string GetNameFast(this DeviceCaps e)
		{
			var sb = new System.Text.StringBuilder();

			if (HasFlagFast(e, DeviceCaps.NoCaps))
				sb.Append("NoCaps;");

			if (HasFlagFast(e, DeviceCaps.Settings))
				sb.Append("Settings;");

			if (HasFlagFast(e, DeviceCaps.KeyCalculation))
				sb.Append("KeyCalculation;");

			if (HasFlagFast(e, DeviceCaps.AdvancedOptions))
				sb.Append("AdvancedOptions;");

			if (HasFlagFast(e, DeviceCaps.SupportsDescriptionConfig))
				sb.Append("SupportsDescriptionConfig;");

			if (HasFlagFast(e, DeviceCaps.KeyCalculationLearningMode))
				sb.Append("KeyCalculationLearningMode;");

			return sb.ToString();
		}

		/// <summary>
		/// No validation: any int, defined or not, becomes a DeviceCaps.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static DeviceCaps ToEnum(this int self) => Unsafe.As<int, DeviceCaps>(ref self);

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static int ToUnderlying(this DeviceCaps self) => Unsafe.As<DeviceCaps, int>(ref self);

		/// <summary>
		/// Index-aligned with EnumerationValues; GetNamesFast returns this array itself.
		/// </summary>
		private static readonly string[] EnumerationNames =
		[
			"NoCaps",
			"Settings",
			"KeyCalculation",
			"AdvancedOptions",
			"SupportsDescriptionConfig",
			"KeyCalculationLearningMode"
		];

		private static readonly DeviceCaps[] EnumerationValues =
		[
			DeviceCaps.NoCaps,
			DeviceCaps.Settings,
			DeviceCaps.KeyCalculation,
			DeviceCaps.AdvancedOptions,
			DeviceCaps.SupportsDescriptionConfig,
			DeviceCaps.KeyCalculationLearningMode
		];
	}
}
