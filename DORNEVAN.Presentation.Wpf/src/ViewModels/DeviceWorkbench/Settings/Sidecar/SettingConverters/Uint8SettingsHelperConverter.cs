namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

/// <summary>
/// Converts between <see cref="byte"/>/<see cref="uint"/> and default setting converter. Handles any 
/// exceptions during the conversion (e.g. by returning 0).
/// </summary>
internal class Uint8SettingsHelperConverter : BaseSettingsHelperConverter<byte> {
    /// <summary>
    /// Default value on convert failure.
    /// </summary>
    private static readonly byte DefaultValueOnException;

    /// <summary>
    /// Default instance of converter. 
    /// </summary>
    private static ISettingsHelperConverter? defaultInstance;

    /// <summary>
    /// Gets a singleton instance of converter for conversion from <see cref="byte"/> arrays to <see cref="byte"/> and back. 
    /// For more details <see cref="Uint8SettingsHelperConverter"/>. 
    /// </summary>
    public static ISettingsHelperConverter Default => defaultInstance ??= new Uint8SettingsHelperConverter();

    /// <summary>
    /// Initializes a new instance of the <see cref="Uint8SettingsHelperConverter"/> class.
    /// </summary>
    protected Uint8SettingsHelperConverter() {
    }

    /// <summary>
    /// Only the first byte is used. An empty array throws here and is left to the base converter's
    /// fallback.
    /// </summary>
    protected override byte FromHexString(byte[] byteArray) => byteArray[0];

    /// <summary>
    /// Zero is returned when decoding falls back.
    /// </summary>
    protected override byte FromDefaultValue() => DefaultValueOnException;

    /// <summary>
    /// Always writes a one-byte array.
    /// </summary>
    protected override byte[] ToByteArray(byte value) => [value];
}
