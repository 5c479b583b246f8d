/*
 * Lists the firmware file formats, plus aliases that share their values, and maps a path's
 * extension to a format.
 */
namespace DORNEVAN.Bussiness.Domain.Firmware;

/// <summary>
/// External firmware file format.
/// </summary>
public enum FirmwareType
{
    /// <summary>
    /// XBin is 0, so default(FirmwareType) is XBin, not Unknown.
    /// </summary>
    XBin,
    Unknown,
    Classic,
    NordicDFU,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    STM32X = XBin,
    STM32 = Classic,
}

public static partial class FirmwareTypeExtensions
{
    /// <summary>
    /// Checks run in the order xbin, then bin or hex, then zip. The match is exact and
    /// case-sensitive on Path.GetExtension, so "fw.hex" yields Classic but "fw.XBIN" or a path with
    /// no extension yields Unknown.
    /// </summary>
    public static FirmwareType SelectByExtension(this string path)
    {
        if (IsXBinFileType(path))
            return FirmwareType.XBin;
        if (IsClassicFileType(path) || IsUnencryptedFileType(path))
            return FirmwareType.Classic;
        if (IsNordicDFUType(path))
            return FirmwareType.NordicDFU;
        return FirmwareType.Unknown;
    }

    public static bool IsXBinFileType(this string path) => Path.GetExtension(path) == ".xbin";
    public static bool IsClassicFileType(this string path) => Path.GetExtension(path) == ".bin";
    public static bool IsUnencryptedFileType(this string path) => Path.GetExtension(path) == ".hex";
    public static bool IsNordicDFUType(this string path) => Path.GetExtension(path) == ".zip";
}
