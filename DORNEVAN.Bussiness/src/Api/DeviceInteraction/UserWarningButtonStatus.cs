/*
 * Byte-backed status codes numbered 125 to 127, with a helper class that answers name, value and
 * definition queries through fixed arrays and switches. The alias Active equals Set and is missing
 * from the helper lists, so Count() is 3 and GetNameFast(Active) returns "Set". Because the values
 * share most of their bits, the flag helpers report containment between distinct statuses.
 */
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum UserWarningButtonStatus : byte
{
    Set = 125,
    Unset = 126,
    NotAvailable = 127,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    Active = Set,
}

public static class UserWarningButtonStatusExtensions
{
    private static readonly string[] EnumerationNames =
    [
        nameof(UserWarningButtonStatus.Set),
        nameof(UserWarningButtonStatus.Unset),
        nameof(UserWarningButtonStatus.NotAvailable),
    ];

    private static readonly UserWarningButtonStatus[] EnumerationValues =
    [
        UserWarningButtonStatus.Set,
        UserWarningButtonStatus.Unset,
        UserWarningButtonStatus.NotAvailable,
    ];

    public static int Count() => EnumerationValues.Length;

    /// <summary>
    /// NotAvailable (127) contains Set (125), since 127 &amp; 125 is 125. Set does not contain
    /// NotAvailable, since 125 &amp; 127 is 125, not 127.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this UserWarningButtonStatus e, UserWarningButtonStatus flag) => (e & flag) == flag;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this UserWarningButtonStatus e, UserWarningButtonStatus flag) =>
        HasFlagFastUnsafe(&e, &flag);

    /// <summary>
    /// Reads one byte from each address, which matches the byte underlying type.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(
        UserWarningButtonStatus* e,
        UserWarningButtonStatus* flag) =>
        (*(byte*)e & *(byte*)flag) == *(byte*)flag;

    /// <summary>
    /// Returns the shared static array itself on every call, not a copy.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() => EnumerationNames;

    public static UserWarningButtonStatus[] GetValuesFast() => EnumerationValues;

    public static bool IsDefinedFast(UserWarningButtonStatus value) =>
        value switch
        {
            UserWarningButtonStatus.Set => true,
            UserWarningButtonStatus.Unset => true,
            UserWarningButtonStatus.NotAvailable => true,
            _ => false,
        };

    /// <summary>
    /// Any byte outside 125 to 127, such as 0, casts to an undefined status and returns false.
    /// </summary>
    public static bool IsDefinedFast(byte value) => IsDefinedFast((UserWarningButtonStatus)value);

    public static bool IsDefinedFast(string value) =>
        value switch
        {
            nameof(UserWarningButtonStatus.Set) => true,
            nameof(UserWarningButtonStatus.Unset) => true,
            nameof(UserWarningButtonStatus.NotAvailable) => true,
            _ => false,
        };

    /// <summary>
    /// Undefined values, including default(UserWarningButtonStatus), which is 0, map to an empty
    /// string.
    /// </summary>
    public static string GetNameFast(this UserWarningButtonStatus e) =>
        e switch
        {
            UserWarningButtonStatus.Set => nameof(UserWarningButtonStatus.Set),
            UserWarningButtonStatus.Unset => nameof(UserWarningButtonStatus.Unset),
            UserWarningButtonStatus.NotAvailable => nameof(UserWarningButtonStatus.NotAvailable),
            _ => "",
        };

    /// <summary>
    /// Has no range check: a byte 0 becomes the undefined status 0, which IsDefinedFast rejects.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static UserWarningButtonStatus ToEnum(this byte self) => Unsafe.As<byte, UserWarningButtonStatus>(ref self);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static byte ToUnderlying(this UserWarningButtonStatus self) => Unsafe.As<UserWarningButtonStatus, byte>(ref self);
}
