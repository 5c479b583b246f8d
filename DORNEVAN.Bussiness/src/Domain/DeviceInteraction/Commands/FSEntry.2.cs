/*
 * Describes one file-system entry by its type, name and length, and gives FSEntryType hard-coded
 * helpers: name and value tables kept in the same order, flag tests, defined-value checks, name
 * lookup and raw int conversions.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

public sealed class FSEntry {
	public FSEntryType Type { get; init; }
	public string      Name { get; init; }
	public int         Length { get; init; }
}

public static class FSEntryTypeExtensions {
	static readonly string[] EnumerationNames = [
		"File",
		"Folder",
	];

	static readonly FSEntryType[] EnumerationValues = [
		FSEntryType.File,
		FSEntryType.Folder,
	];


	public static int Count()
		=> 2;

	/// <summary>
	/// True only when every bit of flag is also set in e; a zero flag is true for any e.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static bool HasFlagFast(this FSEntryType e, FSEntryType flag)
		=> (e & flag) == flag;

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static unsafe bool HasFlagFastUnsafe(this FSEntryType e, FSEntryType flag)
		=> HasFlagFastUnsafe(&e, &flag);

	/// <summary>
	/// Reads both values as 32-bit ints through the pointers, so it matches HasFlagFast only while
	/// the enum is four bytes wide.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static unsafe bool HasFlagFastUnsafe(FSEntryType* e, FSEntryType* flag)
		=> (((int*)e)[0] & ((int*)flag)[0]) == ((int*)flag)[0];

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static string[] GetNamesFast()
		=> EnumerationNames;

	public static FSEntryType[] GetValuesFast() => EnumerationValues;

	public static bool IsDefinedFast(FSEntryType value)
		=> value switch {
			FSEntryType.File   => true,
			FSEntryType.Folder => true,
			_ => false
		};

	public static bool IsDefinedFast(int value)
		=> IsDefinedFast((FSEntryType)value);
	/// <summary>
	/// Exact, case-sensitive match; null and any other spelling give false.
	/// </summary>
	public static bool IsDefinedFast(string value)
		=> (value) switch {
			"File"   => true,
			"Folder" => true,
			null     => false,
			_ => false
		};

	/// <summary>
	/// Values outside the two members give an empty string.
	/// </summary>
	public static string GetNameFast(this FSEntryType e)
		=> (e) switch {
			FSEntryType.File   => "File",
			FSEntryType.Folder => "Folder",
			_ => ""
		};

	/// <summary>
	/// Reinterprets the bits with no range check; call IsDefinedFast first when the number comes
	/// from outside.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static FSEntryType ToEnum(this int self)
		=> Unsafe.As<int, FSEntryType>(ref self);

	[MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
	public static int ToUnderlying(this FSEntryType self)
		=> Unsafe.As<FSEntryType, int>(ref self);
}
