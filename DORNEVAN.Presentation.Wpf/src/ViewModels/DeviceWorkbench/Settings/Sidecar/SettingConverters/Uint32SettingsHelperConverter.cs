namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

/// <summary>
/// Converts between <see cref="uint"/>/<see cref="uint"/> and default setting converter. Handles any 
/// exceptions during the conversion (e.g. by returning 0).
/// </summary>
internal class Uint32SettingsHelperConverter : BaseSettingsHelperConverter<uint> {
    /// <summary>
    /// Default value on convert failure.
    /// </summary>
    private static readonly uint DefaultValueOnException;

    /// <summary>
    /// Default instance of converter. 
    /// </summary>
    private static ISettingsHelperConverter? defaultInstance;

    /// <summary>
    /// Gets a singleton instance of converter for conversion from <see cref="byte"/> arrays to <see cref="uint"/> and back. 
    /// For more details <see cref="Uint32SettingsHelperConverter"/>. 
    /// </summary>
    public static ISettingsHelperConverter Default => defaultInstance ??= new Uint32SettingsHelperConverter();

    /// <summary>
    /// Initializes a new instance of the <see cref="Uint32SettingsHelperConverter"/> class.
    /// </summary>
    protected Uint32SettingsHelperConverter() {
    }

    /// <summary>
    /// Reads only the first four bytes in machine byte order. Extra bytes are ignored.
    /// </summary>
    protected override uint FromHexString(byte[] byteArray) => BitConverter.ToUInt32(byteArray, 0);

    /// <summary>
    /// Zero is returned when decoding falls back.
    /// </summary>
    protected override uint FromDefaultValue() => DefaultValueOnException;

    /// <summary>
    /// Always produces exactly four bytes, whatever length the setting had when it was read.
    /// </summary>
    protected override byte[] ToByteArray(uint value) => BitConverter.GetBytes(value);
}
