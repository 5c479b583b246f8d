using System.Runtime.CompilerServices;
using static DORNEVAN.Bussiness.Domain.Firmware.FirmwareValidation;

namespace DORNEVAN.Bussiness.Domain.Firmware;

/// <summary>
/// Firmware project file validation.
/// </summary>
public static partial class FirmwareValidationExtensions
{
    public static int Count() => 15;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static bool HasFlagFast(this FirmwareValidation e, FirmwareValidation flag) => (e & flag) == flag;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(this FirmwareValidation e, FirmwareValidation flag) =>
        HasFlagFastUnsafe(&e, &flag);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static unsafe bool HasFlagFastUnsafe(FirmwareValidation* e, FirmwareValidation* flag) =>
        (*(int*)e & *(int*)flag) == *(int*)flag;

    private static readonly string[] EnumerationNames =
    [
        nameof(Valid),
        nameof(ErrorCrc),
        nameof(Cancelled),
        nameof(UnknownError),
        nameof(ErrorParsing),
        nameof(FileNotExists),
        nameof(InvalidFileType),
        nameof(ErrorMakeBinary),
        nameof(ErrorReadingFile),
        nameof(ErrorParsingMetadata),
        nameof(ErrorInvalidFileSize),
        nameof(ErrorInvalidRevision),
        nameof(ErrorInvalidMetadata),
        nameof(ErrorUnsupportedRevision),
        nameof(ErrorUnsupportedHardwareRevision),
    ];

    private static readonly FirmwareValidation[] EnumerationValues =
    [
        Valid,
        ErrorCrc,
        Cancelled,
        UnknownError,
        ErrorParsing,
        FileNotExists,
        InvalidFileType,
        ErrorMakeBinary,
        ErrorReadingFile,
        ErrorParsingMetadata,
        ErrorInvalidFileSize,
        ErrorInvalidRevision,
        ErrorInvalidMetadata,
        ErrorUnsupportedRevision,
        ErrorUnsupportedHardwareRevision,
    ];

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static string[] GetNamesFast() => EnumerationNames;

    public static FirmwareValidation[] GetValuesFast() => EnumerationValues;

    public static bool IsDefinedFast(FirmwareValidation value) => value is
        Valid or
        ErrorCrc or
        Cancelled or
        UnknownError or
        ErrorParsing or
        FileNotExists or
        InvalidFileType or
        ErrorMakeBinary or
        ErrorReadingFile or
        ErrorParsingMetadata or
        ErrorInvalidFileSize or
        ErrorInvalidRevision or
        ErrorInvalidMetadata or
        ErrorUnsupportedRevision or
        ErrorUnsupportedHardwareRevision;

    public static bool IsDefinedFast(int value) => IsDefinedFast((FirmwareValidation)value);

    public static bool IsDefinedFast(string value) => value switch
    {
        nameof(Valid) or
            nameof(ErrorCrc) or
            nameof(Cancelled) or
            nameof(UnknownError) or
            nameof(ErrorParsing) or
            nameof(FileNotExists) or
            nameof(InvalidFileType) or
            nameof(ErrorMakeBinary) or
            nameof(ErrorReadingFile) or
            nameof(ErrorParsingMetadata) or
            nameof(ErrorInvalidFileSize) or
            nameof(ErrorInvalidRevision) or
            nameof(ErrorInvalidMetadata) or
            nameof(ErrorUnsupportedRevision) or
            nameof(ErrorUnsupportedHardwareRevision) => true,
        _ => false,
    };

    public static string GetNameFast(this FirmwareValidation e) => e switch
    {
        Valid => nameof(Valid),
        ErrorCrc => nameof(ErrorCrc),
        Cancelled => nameof(Cancelled),
        UnknownError => nameof(UnknownError),
        ErrorParsing => nameof(ErrorParsing),
        FileNotExists => nameof(FileNotExists),
        InvalidFileType => nameof(InvalidFileType),
        ErrorMakeBinary => nameof(ErrorMakeBinary),
        ErrorReadingFile => nameof(ErrorReadingFile),
        ErrorParsingMetadata => nameof(ErrorParsingMetadata),
        ErrorInvalidFileSize => nameof(ErrorInvalidFileSize),
        ErrorInvalidRevision => nameof(ErrorInvalidRevision),
        ErrorInvalidMetadata => nameof(ErrorInvalidMetadata),
        ErrorUnsupportedRevision => nameof(ErrorUnsupportedRevision),
        ErrorUnsupportedHardwareRevision => nameof(ErrorUnsupportedHardwareRevision),
            _ => string.Empty,
    };

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static FirmwareValidation ToEnum(this int self) => Unsafe.As<int, FirmwareValidation>(ref self);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public static int ToUnderlying(this FirmwareValidation self) => Unsafe.As<FirmwareValidation, int>(ref self);
}
