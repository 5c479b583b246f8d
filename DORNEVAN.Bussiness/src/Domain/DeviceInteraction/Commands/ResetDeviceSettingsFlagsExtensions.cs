/*
 * Fast helpers for the ResetDeviceSettingsFlags flags enum: bit tests, name and value lists,
 * membership checks and a semicolon-joined name string. Count and the two arrays describe the same
 * five members in the same order.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public static class ResetDeviceSettingsFlagsExtensions
	{
		/// <summary>
		/// Kept equal to the length of both arrays below by hand; nothing ties them together.
		/// </summary>
		public static int Count() => 5;

		/// <summary>
		/// True only if every bit of flag is present, so testing a combined mask needs all of its
		/// bits; a zero flag always passes.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static bool HasFlagFast(this ResetDeviceSettingsFlags e, ResetDeviceSettingsFlags flag) => (e & flag) == flag;

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static unsafe bool HasFlagFastUnsafe(this ResetDeviceSettingsFlags e, ResetDeviceSettingsFlags flag) => HasFlagFastUnsafe(&e, &flag);

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static unsafe bool HasFlagFastUnsafe(ResetDeviceSettingsFlags* e, ResetDeviceSettingsFlags* flag) => ((*(int*)e) & (*(int*)flag)) == (*(int*)flag);

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static string[] GetNamesFast() => EnumerationNames;

		public static ResetDeviceSettingsFlags[] GetValuesFast() => EnumerationValues;

		/// <summary>
		/// Matches only exact member values; an OR of two members returns false unless it equals
		/// one member.
		/// </summary>
		public static bool IsDefinedFast(ResetDeviceSettingsFlags value) => value switch
		{
			ResetDeviceSettingsFlags.ResetAll => true,
			ResetDeviceSettingsFlags.ResetUser => true,
			ResetDeviceSettingsFlags.StmRestore => true,
			ResetDeviceSettingsFlags.NRFRestore => true,
			ResetDeviceSettingsFlags.IncludeHardware => true,
			_ => false,
		};

		public static bool IsDefinedFast(int value) => IsDefinedFast((ResetDeviceSettingsFlags)value);

		/// <summary>
		/// Exact, case-sensitive match on the member names; null falls to the default arm and
		/// returns false.
		/// </summary>
		public static bool IsDefinedFast(string value) => value switch
		{
			"ResetAll" => true,
			"ResetUser" => true,
			"StmRestore" => true,
			"NRFRestore" => true,
			"IncludeHardware" => true,
			_ => false
		};

		/// <summary>
		/// Appends each member whose bits are all present in e, in the order tested, each followed
		/// by a semicolon. If ResetUser and NRFRestore are distinct single bits that no other
		/// member uses, ResetUser | NRFRestore yields "ResetUser;NRFRestore;". A value that
		/// contains no member's bits yields an empty string.
		/// </summary>
		public static string GetNameFast(this ResetDeviceSettingsFlags e)
		{
			var sb = new System.Text.StringBuilder();

			if (HasFlagFast(e, ResetDeviceSettingsFlags.ResetAll))
				sb.Append("ResetAll;");

			if (HasFlagFast(e, ResetDeviceSettingsFlags.ResetUser))
				sb.Append("ResetUser;");

			if (HasFlagFast(e, ResetDeviceSettingsFlags.StmRestore))
				sb.Append("StmRestore;");

			if (HasFlagFast(e, ResetDeviceSettingsFlags.NRFRestore))
				sb.Append("NRFRestore;");

			if (HasFlagFast(e, ResetDeviceSettingsFlags.IncludeHardware))
				sb.Append("IncludeHardware;");

			return sb.ToString();
		}

		/// <summary>
		/// Bit reinterpretation with no check; undefined ints come through unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static ResetDeviceSettingsFlags ToEnum(this int self) => Unsafe.As<int, ResetDeviceSettingsFlags>(ref self);

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static int ToUnderlying(this ResetDeviceSettingsFlags self) => Unsafe.As<ResetDeviceSettingsFlags, int>(ref self);

		private static readonly string[] EnumerationNames =
		[
			"ResetAll",
			"ResetUser",
			"StmRestore",
			"NRFRestore",
			"IncludeHardware"
		];

		private static readonly ResetDeviceSettingsFlags[] EnumerationValues =
		[
			ResetDeviceSettingsFlags.ResetAll,
			ResetDeviceSettingsFlags.ResetUser,
			ResetDeviceSettingsFlags.StmRestore,
			ResetDeviceSettingsFlags.NRFRestore,
			ResetDeviceSettingsFlags.IncludeHardware
		];
	}
}
