/*
 * Defines the outcome codes for downloading and for installing an update. Each enum has a static
 * helper class that answers name, value and definition queries through hand-written switches and
 * fixed arrays. The arrays and switches list only the canonical members, so the alias names share
 * a value but are never reported as names. Both enums use an int underlying type, which the
 * pointer and Unsafe.As casts rely on.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Api.AppUpdate;

public enum DownloadStatus
{
    Success = 0,
    HttpError = 1,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    Failure = HttpError,
}

public static class DownloadStatusExtensions
{
    /// <summary>
    /// Holds the canonical member names in declaration order. The alias Failure is left out, so
    /// GetNamesFast returns two entries.
    /// </summary>
    private static readonly string[] EnumerationNames =
    [
        nameof(DownloadStatus.Success),
        nameof(DownloadStatus.HttpError),
    ];

    /// <summary>
    /// Kept index-aligned with EnumerationNames, so GetValuesFast()[i] carries the name
    /// GetNamesFast()[i].
    /// </summary>
    private static readonly DownloadStatus[] EnumerationValues =
    [
        DownloadStatus.Success,
        DownloadStatus.HttpError,
    ];

    /// <summary>
    /// Counts canonical members only. The result is 2 even though three names are declared, because
    /// Failure shares value 1.
    /// </summary>
    public static int Count() => EnumerationValues.Length;

    /// <summary>
    /// A bitwise test that is true when every bit of flag is set in e. With Success (0) as the flag
    /// it is true for any e, because e &amp; 0 is 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this DownloadStatus e, DownloadStatus flag) => (e & flag) == flag;

    /// <summary>
    /// Takes the addresses of the by-value parameter copies and passes them to the pointer overload
    /// below.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this DownloadStatus e, DownloadStatus flag) =>
        HasFlagFastUnsafe(&e, &flag);

    /// <summary>
    /// Reads both operands as 4-byte ints, which matches the int underlying type. The answer equals
    /// HasFlagFast.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(
        DownloadStatus* e,
        DownloadStatus* flag) =>
        (*(int*)e & *(int*)flag) == *(int*)flag;

    /// <summary>
    /// Hands back the same static array on every call, so writing into it changes what later
    /// callers see.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() => EnumerationNames;

    public static DownloadStatus[] GetValuesFast() => EnumerationValues;

    /// <summary>
    /// Failure passes too, because it equals HttpError. An undefined value such as
    /// (DownloadStatus)2 returns false.
    /// </summary>
    public static bool IsDefinedFast(DownloadStatus value) =>
        value switch
        {
            DownloadStatus.Success => true,
            DownloadStatus.HttpError => true,
            _ => false,
        };

    public static bool IsDefinedFast(int value) => IsDefinedFast((DownloadStatus)value);

    /// <summary>
    /// Matches exact, case-sensitive member names. "HttpError" gives true, while "httperror" and
    /// the alias "Failure" give false.
    /// </summary>
    public static bool IsDefinedFast(string value) =>
        value switch
        {
            nameof(DownloadStatus.Success) => true,
            nameof(DownloadStatus.HttpError) => true,
            _ => false,
        };

    /// <summary>
    /// Failure yields "HttpError" because both share value 1. An undefined value such as 9 yields
    /// an empty string.
    /// </summary>
    public static string GetNameFast(this DownloadStatus e) =>
        e switch
        {
            DownloadStatus.Success => nameof(DownloadStatus.Success),
            DownloadStatus.HttpError => nameof(DownloadStatus.HttpError),
            _ => "",
        };

    /// <summary>
    /// Reinterprets the int bits with no range check, so 9.ToEnum() produces an undefined
    /// DownloadStatus. Pair it with IsDefinedFast when the value may be out of range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static DownloadStatus ToEnum(this int self) => Unsafe.As<int, DownloadStatus>(ref self);

    /// <summary>
    /// Reads the enum's bits back as an int, the inverse of ToEnum.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this DownloadStatus self) => Unsafe.As<DownloadStatus, int>(ref self);
}

/// <summary>
/// Outcome codes for installing an update. Sucess is an alias of Success with value 0.
/// </summary>
public enum InstallUpdateStatus
{
    Success = 0,
    UnableToCopy = 1,
    InvalidArchive = 2,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    Sucess = Success,
}

/// <summary>
/// Mirrors DownloadStatusExtensions for three canonical members. The alias Sucess appears in none
/// of the lists or switches, so GetNameFast(Sucess) returns "Success" and Count() returns 3.
/// </summary>
public static class InstallUpdateStatusExtensions
{
    private static readonly string[] EnumerationNames =
    [
        nameof(InstallUpdateStatus.Success),
        nameof(InstallUpdateStatus.UnableToCopy),
        nameof(InstallUpdateStatus.InvalidArchive),
    ];

    private static readonly InstallUpdateStatus[] EnumerationValues =
    [
        InstallUpdateStatus.Success,
        InstallUpdateStatus.UnableToCopy,
        InstallUpdateStatus.InvalidArchive,
    ];

    public static int Count() => EnumerationValues.Length;

    /// <summary>
    /// Because Success is 0, HasFlagFast(x, Success) is true for every x. InvalidArchive (2) does
    /// not contain UnableToCopy (1), since 2 &amp; 1 is 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this InstallUpdateStatus e, InstallUpdateStatus flag) => (e & flag) == flag;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this InstallUpdateStatus e, InstallUpdateStatus flag) =>
        HasFlagFastUnsafe(&e, &flag);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(
        InstallUpdateStatus* e,
        InstallUpdateStatus* flag) =>
        (*(int*)e & *(int*)flag) == *(int*)flag;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() => EnumerationNames;

    public static InstallUpdateStatus[] GetValuesFast() => EnumerationValues;

    public static bool IsDefinedFast(InstallUpdateStatus value) =>
        value switch
        {
            InstallUpdateStatus.Success => true,
            InstallUpdateStatus.UnableToCopy => true,
            InstallUpdateStatus.InvalidArchive => true,
            _ => false,
        };

    /// <summary>
    /// For example, 3 casts to an undefined value and returns false, while 2 returns true.
    /// </summary>
    public static bool IsDefinedFast(int value) => IsDefinedFast((InstallUpdateStatus)value);

    public static bool IsDefinedFast(string value) =>
        value switch
        {
            nameof(InstallUpdateStatus.Success) => true,
            nameof(InstallUpdateStatus.UnableToCopy) => true,
            nameof(InstallUpdateStatus.InvalidArchive) => true,
            _ => false,
        };

    public static string GetNameFast(this InstallUpdateStatus e) =>
        e switch
        {
            InstallUpdateStatus.Success => nameof(InstallUpdateStatus.Success),
            InstallUpdateStatus.UnableToCopy => nameof(InstallUpdateStatus.UnableToCopy),
            InstallUpdateStatus.InvalidArchive => nameof(InstallUpdateStatus.InvalidArchive),
            _ => "",
        };

    /// <summary>
    /// The same unchecked reinterpretation as DownloadStatusExtensions.ToEnum, applied to int
    /// input.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static InstallUpdateStatus ToEnum(this int self) => Unsafe.As<int, InstallUpdateStatus>(ref self);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this InstallUpdateStatus self) => Unsafe.As<InstallUpdateStatus, int>(ref self);
}
