namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

/// <summary>
/// Converts between <see cref="ulong"/>/<see cref="uint"/> and default setting converter. Handles any 
/// exceptions during the conversion (e.g. by returning 0).
/// </summary>
internal class Uint64SettingsHelperConverter : BaseSettingsHelperConverter<ulong> {
    /// <summary>
    /// Default value on convert failure.
    /// </summary>
    private static readonly ulong DefaultValueOnException;

    /// <summary>
    /// Default instance of converter. 
    /// </summary>
    private static ISettingsHelperConverter? defaultInstance;

    /// <summary>
    /// Gets a singleton instance of converter for conversion from <see cref="byte"/> arrays to <see cref="ulong"/> and back. 
    /// For more details <see cref="Uint64SettingsHelperConverter"/>. 
    /// </summary>
    public static ISettingsHelperConverter Default => defaultInstance ??= new Uint64SettingsHelperConverter();

    /// <summary>
    /// Initializes a new instance of the <see cref="Uint64SettingsHelperConverter"/> class.
    /// </summary>
    protected Uint64SettingsHelperConverter() {
    }

    /// <summary>
    /// Reads only the first eight bytes in machine byte order. Extra bytes are ignored.
    /// </summary>
    protected override ulong FromHexString(byte[] byteArray) => BitConverter.ToUInt64(byteArray, 0);

    /// <summary>
    /// Zero is returned when decoding falls back.
    /// </summary>
    protected override ulong FromDefaultValue() => DefaultValueOnException;

    /// <summary>
    /// Always produces exactly eight bytes, whatever length the setting had when it was read.
    /// </summary>
    protected override byte[] ToByteArray(ulong value) => BitConverter.GetBytes(value);
}
