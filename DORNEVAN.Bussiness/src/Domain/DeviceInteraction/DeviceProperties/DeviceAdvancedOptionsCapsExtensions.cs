/*
 * Fast helpers for the fifteen-member DeviceAdvancedOptionsCaps flags enum: bit tests, fixed name
 * and value lists, membership checks by value or by name, and a name string built from the set
 * flags. Count, both arrays and every switch list the same members in the same order, so adding a
 * member means editing each of them.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties
{
	public static class DeviceAdvancedOptionsCapsExtensions
	{
		/// <summary>
		/// Kept by hand to match the fifteen entries in each array; it is not derived from them.
		/// </summary>
		public static int Count() => 15;

		/// <summary>
		/// Requires all bits of flag in e, so a mask of several members passes only when each of
		/// its bits is set; a zero flag always passes.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static bool HasFlagFast(this DeviceAdvancedOptionsCaps e, DeviceAdvancedOptionsCaps flag) => (e & flag) == flag;

		/// <summary>
		/// Passes the addresses of the parameter copies, so the caller's variables are not touched.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static unsafe bool HasFlagFastUnsafe(this DeviceAdvancedOptionsCaps e, DeviceAdvancedOptionsCaps flag) => HasFlagFastUnsafe(&e, &flag);

		/// <summary>
		/// Reads four bytes at each pointer as an int and applies the same all-bits test.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static unsafe bool HasFlagFastUnsafe(DeviceAdvancedOptionsCaps* e, DeviceAdvancedOptionsCaps* flag) => ((*(int*)e) & (*(int*)flag)) == (*(int*)flag);

		/// <summary>
		/// Hands out the static array itself; a caller writing to it changes what every later call
		/// sees.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static string[] GetNamesFast() => EnumerationNames;

		public static DeviceAdvancedOptionsCaps[] GetValuesFast() => EnumerationValues;

		/// <summary>
		/// Exact match against single members only; a combination such as DFUMode | ServiceMode
		/// returns false unless it equals a listed member.
		/// </summary>
		public static bool IsDefinedFast(DeviceAdvancedOptionsCaps value) => value switch
		{
			DeviceAdvancedOptionsCaps.NoCaps => true,
			DeviceAdvancedOptionsCaps.DFUMode => true,
			DeviceAdvancedOptionsCaps.ServiceMode => true,
			DeviceAdvancedOptionsCaps.PanicButton => true,
			DeviceAdvancedOptionsCaps.LearningMode => true,
			DeviceAdvancedOptionsCaps.SirenPairing => true,
			DeviceAdvancedOptionsCaps.TorBtPairing => true,
			DeviceAdvancedOptionsCaps.PhonesPairing => true,
			DeviceAdvancedOptionsCaps.KeyFobsPairing => true,
			DeviceAdvancedOptionsCaps.ModernPairinig => true,
			DeviceAdvancedOptionsCaps.ResetAllSettings => true,
			DeviceAdvancedOptionsCaps.ResetUserSettings => true,
			DeviceAdvancedOptionsCaps.UserWarningButton => true,
			DeviceAdvancedOptionsCaps.ResetAllSettingsV0 => true,
			DeviceAdvancedOptionsCaps.UserAlternativeServiceButton => true,
			_ => false,
		};

		/// <summary>
		/// Casts any int without a range check, then defers to the enum overload.
		/// </summary>
		public static bool IsDefinedFast(int value) => IsDefinedFast((DeviceAdvancedOptionsCaps)value);

		/// <summary>
		/// Case-sensitive exact names; a null or differently cased string returns false.
		/// </summary>
		public static bool IsDefinedFast(string value) => value switch
		{
			"NoCaps" => true,
			"DFUMode" => true,
			"ServiceMode" => true,
			"PanicButton" => true,
			"LearningMode" => true,
			"SirenPairing" => true,
			"TorBtPairing" => true,
			"PhonesPairing" => true,
			"KeyFobsPairing" => true,
			"ModernPairinig" => true,
			"ResetAllSettings" => true,
			"ResetUserSettings" => true,
			"UserWarningButton" => true,
			"ResetAllSettingsV0" => true,
			"UserAlternativeServiceButton" => true,
			_ => false
		};

		/// <summary>
		/// Tests each member in declaration order and appends its name plus a semicolon, so a
		/// non-empty result always ends with ';'. A member whose value is zero matches every input
		/// and is always listed, and a member made of other members' bits is listed alongside them.
		/// </summary>
		public static string GetNameFast(this DeviceAdvancedOptionsCaps e)
		{
			var sb = new System.Text.StringBuilder();

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.NoCaps))
				sb.Append("NoCaps;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.DFUMode))
				sb.Append("DFUMode;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.ServiceMode))
				sb.Append("ServiceMode;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.PanicButton))
				sb.Append("PanicButton;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.LearningMode))
				sb.Append("LearningMode;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.SirenPairing))
				sb.Append("SirenPairing;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.TorBtPairing))
				sb.Append("TorBtPairing;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.PhonesPairing))
				sb.Append("PhonesPairing;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.KeyFobsPairing))
				sb.Append("KeyFobsPairing;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.ModernPairinig))
				sb.Append("ModernPairinig;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.ResetAllSettings))
				sb.Append("ResetAllSettings;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.ResetUserSettings))
				sb.Append("ResetUserSettings;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.UserWarningButton))
				sb.Append("UserWarningButton;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.ResetAllSettingsV0))
				sb.Append("ResetAllSettingsV0;");

			if (HasFlagFast(e, DeviceAdvancedOptionsCaps.UserAlternativeServiceButton))
				sb.Append("UserAlternativeServiceButton;");

			return sb.ToString();
		}

		/// <summary>
		/// Reinterprets the int's bits without validation; combinations and undefined values pass
		/// through as they are.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static DeviceAdvancedOptionsCaps ToEnum(this int self) => Unsafe.As<int, DeviceAdvancedOptionsCaps>(ref self);

		/// <summary>
		/// Reads the enum back as its 32-bit value with no conversion.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static int ToUnderlying(this DeviceAdvancedOptionsCaps self) => Unsafe.As<DeviceAdvancedOptionsCaps, int>(ref self);

		/// <summary>
		/// Kept in the same order as EnumerationValues, so index i names value i.
		/// </summary>
		private static readonly string[] EnumerationNames =
		[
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
			"ResetAllSettingsV0",
			"UserAlternativeServiceButton"
		];

		private static readonly DeviceAdvancedOptionsCaps[] EnumerationValues =
		[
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
			DeviceAdvancedOptionsCaps.ResetAllSettingsV0,
			DeviceAdvancedOptionsCaps.UserAlternativeServiceButton
		];
	}
}
