namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

/// <summary>
/// Converts between array of bytes in uint32 representation in milliseconds and <see cref="TimeSpan"/>.
/// </summary>
internal class TimeSpanFromMillisecondsConverter : BaseSettingsHelperConverter<TimeSpan> {
    /// <summary>
    /// Default instance of converter. 
    /// </summary>
    private static ISettingsHelperConverter? defaultInstance;

    /// <summary>
    /// Gets a singleton instance of converter for conversion from array of bytes in uint32 representation in 
    /// milliseconds and <see cref="TimeSpan"/>. For more details <see cref="TimeSpanFromMillisecondsConverter"/>. 
    /// </summary>
    public static ISettingsHelperConverter Default => defaultInstance ??= new TimeSpanFromMillisecondsConverter();

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpanFromMillisecondsConverter"/> class.
    /// </summary>
    protected TimeSpanFromMillisecondsConverter() {
    }

    /// <summary>
    /// Reads the first four bytes as an unsigned millisecond count in machine byte order. Bytes
    /// past the fourth are ignored.
    /// </summary>
    protected override TimeSpan FromHexString(byte[] byteArray) 
        => TimeSpan.FromMilliseconds(BitConverter.ToUInt32(byteArray, 0));

    /// <summary>
    /// Falls back to a zero duration.
    /// </summary>
    protected override TimeSpan FromDefaultValue() 
        => TimeSpan.FromMilliseconds(0d);

    /// <summary>
    /// The cast to uint truncates fractional milliseconds, so 1.9 ms is written as 1.
    /// </summary>
    protected override byte[] ToByteArray(TimeSpan value) 
        => BitConverter.GetBytes((uint)value.TotalMilliseconds);
}
