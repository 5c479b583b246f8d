using System.Runtime.CompilerServices;
using static DORNEVAN.Bussiness.Domain.Firmware.FirmwareType;

namespace DORNEVAN.Bussiness.Domain.Firmware;

/// <summary>
/// External firmware file format.
/// </summary>
public static partial class FirmwareTypeExtensions
{
    public static int Count() => 4;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this FirmwareType e, FirmwareType flag) => (e & flag) == flag;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this FirmwareType e, FirmwareType flag) =>
        HasFlagFastUnsafe(&e, &flag);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(FirmwareType* e, FirmwareType* flag) =>
        (*(int*)e & *(int*)flag) == *(int*)flag;

    private static readonly string[] EnumerationNames =
    [
        nameof(XBin),
        nameof(Unknown),
        nameof(Classic),
        nameof(NordicDFU),
    ];

    private static readonly FirmwareType[] EnumerationValues =
    [
        XBin,
        Unknown,
        Classic,
        NordicDFU,
    ];

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() => EnumerationNames;

    public static FirmwareType[] GetValuesFast() => EnumerationValues;

    public static bool IsDefinedFast(FirmwareType value) => value is
        XBin or
        Unknown or
        Classic or
        NordicDFU;

    public static bool IsDefinedFast(int value) => IsDefinedFast((FirmwareType)value);

    public static bool IsDefinedFast(string value) => value switch
    {
        nameof(XBin) or
            nameof(Unknown) or
            nameof(Classic) or
            nameof(NordicDFU) => true,
        _ => false,
    };

    public static string GetNameFast(this FirmwareType e) => e switch
    {
        XBin => nameof(XBin),
        Unknown => nameof(Unknown),
        Classic => nameof(Classic),
        NordicDFU => nameof(NordicDFU),
            _ => string.Empty,
    };

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static FirmwareType ToEnum(this int self) => Unsafe.As<int, FirmwareType>(ref self);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this FirmwareType self) => Unsafe.As<FirmwareType, int>(ref self);
}
