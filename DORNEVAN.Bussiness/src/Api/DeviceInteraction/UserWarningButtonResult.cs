/*
 * Byte-backed result codes with a helper class that answers name, value and definition queries
 * through fixed arrays and switches. The alias Ok shares value 0 with Success and appears in none
 * of the helper lists, so Count() is 3 and GetNameFast(Ok) returns "Success". The byte backing is
 * why the pointer and Unsafe.As helpers work on single bytes.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum UserWarningButtonResult : byte
{
    Success = 0,
    NotSupported = 1,
    ActivationFailure = 2,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    Ok = Success,
}

public static class UserWarningButtonResultExtensions
{
    /// <summary>
    /// Holds canonical names in declaration order and stays index-aligned with EnumerationValues.
    /// </summary>
    private static readonly string[] EnumerationNames =
    [
        nameof(UserWarningButtonResult.Success),
        nameof(UserWarningButtonResult.NotSupported),
        nameof(UserWarningButtonResult.ActivationFailure),
    ];

    private static readonly UserWarningButtonResult[] EnumerationValues =
    [
        UserWarningButtonResult.Success,
        UserWarningButtonResult.NotSupported,
        UserWarningButtonResult.ActivationFailure,
    ];

    public static int Count() => EnumerationValues.Length;

    /// <summary>
    /// Because Success is 0, any value contains it. ActivationFailure (2) does not contain
    /// NotSupported (1), since 2 &amp; 1 is 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this UserWarningButtonResult e, UserWarningButtonResult flag) => (e & flag) == flag;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this UserWarningButtonResult e, UserWarningButtonResult flag) =>
        HasFlagFastUnsafe(&e, &flag);

    /// <summary>
    /// Reads one byte from each address, which matches the byte underlying type.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(
        UserWarningButtonResult* e,
        UserWarningButtonResult* flag) =>
        (*(byte*)e & *(byte*)flag) == *(byte*)flag;

    /// <summary>
    /// Returns the shared static array itself on every call, not a copy.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() => EnumerationNames;

    public static UserWarningButtonResult[] GetValuesFast() => EnumerationValues;

    public static bool IsDefinedFast(UserWarningButtonResult value) =>
        value switch
        {
            UserWarningButtonResult.Success => true,
            UserWarningButtonResult.NotSupported => true,
            UserWarningButtonResult.ActivationFailure => true,
            _ => false,
        };

    /// <summary>
    /// Any byte above 2, such as 3, casts to an undefined result and returns false.
    /// </summary>
    public static bool IsDefinedFast(byte value) => IsDefinedFast((UserWarningButtonResult)value);

    /// <summary>
    /// The comparison is case-sensitive, and the alias "Ok" returns false.
    /// </summary>
    public static bool IsDefinedFast(string value) =>
        value switch
        {
            nameof(UserWarningButtonResult.Success) => true,
            nameof(UserWarningButtonResult.NotSupported) => true,
            nameof(UserWarningButtonResult.ActivationFailure) => true,
            _ => false,
        };

    /// <summary>
    /// Ok yields "Success". An undefined value yields an empty string.
    /// </summary>
    public static string GetNameFast(this UserWarningButtonResult e) =>
        e switch
        {
            UserWarningButtonResult.Success => nameof(UserWarningButtonResult.Success),
            UserWarningButtonResult.NotSupported => nameof(UserWarningButtonResult.NotSupported),
            UserWarningButtonResult.ActivationFailure => nameof(UserWarningButtonResult.ActivationFailure),
            _ => "",
        };

    /// <summary>
    /// Reinterprets the byte with no range check. Use IsDefinedFast when the byte may fall outside
    /// 0 to 2.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static UserWarningButtonResult ToEnum(this byte self) => Unsafe.As<byte, UserWarningButtonResult>(ref self);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static byte ToUnderlying(this UserWarningButtonResult self) => Unsafe.As<UserWarningButtonResult, byte>(ref self);
}
