/*
 * Fast helpers for the two-member FSEntryType enum, answered by switch expressions and fixed
 * arrays without reflection.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public static class FSEntryTypeExtensions
	{
		public static int Count() => 2;

		/// <summary>
		/// Every bit of flag must be set in e; a zero flag always passes.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static bool HasFlagFast(this FSEntryType e, FSEntryType flag) => (e & flag) == flag;

		/// <summary>
		/// Takes the addresses of the by-value parameter copies, then compares them as 32-bit ints.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static unsafe bool HasFlagFastUnsafe(this FSEntryType e, FSEntryType flag) => HasFlagFastUnsafe(&e, &flag);

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static unsafe bool HasFlagFastUnsafe(FSEntryType* e, FSEntryType* flag) => ((*(int*)e) & (*(int*)flag)) == (*(int*)flag);

		/// <summary>
		/// Returns the shared static array itself, so edits made by a caller persist for all later
		/// calls.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static string[] GetNamesFast() => EnumerationNames;

		public static FSEntryType[] GetValuesFast() => EnumerationValues;

		public static bool IsDefinedFast(FSEntryType value) => value switch
		{
			FSEntryType.File => true,
			FSEntryType.Folder => true,
			_ => false,
		};

		/// <summary>
		/// Any int is cast unchecked, so values outside the enum simply return false.
		/// </summary>
		public static bool IsDefinedFast(int value) => IsDefinedFast((FSEntryType)value);

		public static bool IsDefinedFast(string value) => value switch
		{
			"File" => true,
			"Folder" => true,
			_ => false
		};

		/// <summary>
		/// Undefined or combined values give an empty string.
		/// </summary>
		public static string GetNameFast(this FSEntryType e) => e switch
		{
			FSEntryType.File => "File",
			FSEntryType.Folder => "Folder",
			_ => "",
		};

		/// <summary>
		/// Reinterprets the bits with no range check, so 7 becomes FSEntryType 7 even if no member
		/// has that value.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static FSEntryType ToEnum(this int self) => Unsafe.As<int, FSEntryType>(ref self);

		[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
		public static int ToUnderlying(this FSEntryType self) => Unsafe.As<FSEntryType, int>(ref self);

		private static readonly string[] EnumerationNames =
		[
			"File",
			"Folder"
		];

		private static readonly FSEntryType[] EnumerationValues =
		[
			FSEntryType.File,
			FSEntryType.Folder
		];
	}
}
