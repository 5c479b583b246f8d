using System.Text;
using DORNEVAN.Common.Text;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

/// <summary>
/// Converts between array of bytes in zero-terminated string format and <see cref="string"/>.
/// </summary>
internal class ByteArrayZeroTerminatedStringConverter : BaseSettingsHelperConverter<string> {
    /// <summary>
    /// Default instance of converter. 
    /// </summary>
    private static ISettingsHelperConverter? defaultInstance;

    /// <summary>
    /// Gets a singleton instance of converter for conversion from array of bytes in 
    /// zero-terminated string format and <see cref="string"/>. For more details <see cref="ByteArrayZeroTerminatedStringConverter"/>. 
    /// </summary>
    public static ISettingsHelperConverter Default => defaultInstance ??= new ByteArrayZeroTerminatedStringConverter();

    /// <summary>
    /// Initializes a new instance of the <see cref="ByteArrayZeroTerminatedStringConverter"/> class.
    /// </summary>
    protected ByteArrayZeroTerminatedStringConverter() {
    }

    /// <summary>
    /// Decodes the whole array as UTF-8 and strips only trailing NUL characters, so a NUL in the
    /// middle survives into the string. An all-NUL buffer becomes an empty string.
    /// </summary>
    protected override string FromHexString(byte[] byteArray)
        => Encoding.UTF8.GetString(byteArray).TrimEnd('\0');

    /// <summary>
    /// Returned by the base converter in place of a decoded value, so an unreadable setting shows
    /// as an empty string.
    /// </summary>
    protected override string FromDefaultValue() => string.Empty;

    /// <summary>
    /// Appends a single NUL terminator before encoding, so "AB" becomes three bytes. No padding to
    /// the device field size is done here.
    /// </summary>
    protected override byte[] ToByteArray(string value)
        => Encoding.UTF8.GetBytes(ZeroString.Format("{0}\0", value));
}
