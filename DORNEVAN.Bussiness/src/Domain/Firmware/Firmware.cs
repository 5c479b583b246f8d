/*
 * Firmware format kinds, file extensions for those formats plus the unencrypted .hex input, and
 * validation outcome codes, with Valid first.
 */
namespace DORNEVAN.Bussiness.Domain.Firmware;

public enum FirmwareType
{
    Unknown,
    Classic,
    XBin,
    NordicDFU
}

public static class FirmwareHelpers
{
    /// <summary>
    /// Each extension keeps its leading dot, the form Path.GetExtension returns.
    /// </summary>
    public const string XBinFirmwareFileExtension = ".xbin";
    public const string ClassicFirmwareFileExtenion = ".bin";
    public const string UnencryptedFirmwareFileExtension = ".hex";
    public const string NordicDFUFileExtension = ".zip";
}

public enum FirmwareValidation
{
    Valid,
    Cancelled,
    UnknownError,
    FileNotExists,
    InvalidFileType,
    ErrorReadingFile,
    ErrorParsing,
    ErrorParsingMetadata,
    ErrorMakeBinary,
    ErrorCrc,
    ErrorInvalidFileSize,
    ErrorInvalidRevision,
    ErrorInvalidMetadata,
    ErrorUnsupportedRevision,
    ErrorUnsupportedHardwareRevision,
}
