namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

/// <summary>
/// Converts between <see cref="ushort"/>/<see cref="uint"/> and default setting converter. Handles any 
/// exceptions during the conversion (e.g. by returning 0).
/// </summary>
internal class Uint16SettingsHelperConverter : BaseSettingsHelperConverter<ushort> {
    /// <summary>
    /// Default value on convert failure.
    /// </summary>
    private static readonly ushort DefaultValueOnException;

    /// <summary>
    /// Default instance of converter. 
    /// </summary>
    private static ISettingsHelperConverter? defaultInstance;

    /// <summary>
    /// Gets a singleton instance of converter for conversion from <see cref="byte"/> arrays to <see cref="ushort"/> and back. 
    /// For more details <see cref="Uint16SettingsHelperConverter"/>. 
    /// </summary>
    public static ISettingsHelperConverter Default => defaultInstance ??= new Uint16SettingsHelperConverter();

    /// <summary>
    /// Initializes a new instance of the <see cref="Uint16SettingsHelperConverter"/> class.
    /// </summary>
    protected Uint16SettingsHelperConverter() {
    }

    /// <summary>
    /// Reads only the first two bytes in machine byte order. Any longer array is accepted and the
    /// extra bytes are ignored.
    /// </summary>
    protected override ushort FromHexString(byte[] byteArray) => BitConverter.ToUInt16(byteArray, 0);

    /// <summary>
    /// Zero is returned when decoding falls back.
    /// </summary>
    protected override ushort FromDefaultValue() => DefaultValueOnException;

    /// <summary>
    /// Always produces exactly two bytes, whatever length the setting had when it was read.
    /// </summary>
    protected override byte[] ToByteArray(ushort value) => BitConverter.GetBytes(value);
}
