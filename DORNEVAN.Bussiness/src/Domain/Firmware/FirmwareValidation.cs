namespace DORNEVAN.Bussiness.Domain.Firmware;

/// <summary>
/// Firmware project file validation.
/// </summary>
public enum FirmwareValidation
{
    /// <summary>
    /// Valid must stay first, because it is value 0, the default of an unset field.
    /// </summary>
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

    /// <summary>
    /// Name the requirements check uses for an .xbin whose metadata revision is not above 0.
    /// </summary>
    FileIntegrityCheckFailed = ErrorInvalidRevision,

    // Names the app (DORNEVAN.Presentation.Wpf) uses
    IsNotFindFile = FileNotExists,
    FileNotSupported = InvalidFileType,
    InvalidFileCrc = ErrorCrc,
    InvalidFileSize = ErrorInvalidFileSize,
    InvalidMetadataRevision = ErrorInvalidRevision,
    CantCreateBinaryFile = ErrorMakeBinary,
    CantGetCpuType = ErrorParsing,
    CantLoadMetadata = ErrorParsingMetadata,
    CantReadFile = ErrorReadingFile,
    FirmwareRevisionIsDifferentFromDescriptor = ErrorUnsupportedHardwareRevision
}
