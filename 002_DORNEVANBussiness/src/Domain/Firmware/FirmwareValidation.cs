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
    ErrorUnsupportedHardwareRevision
}
