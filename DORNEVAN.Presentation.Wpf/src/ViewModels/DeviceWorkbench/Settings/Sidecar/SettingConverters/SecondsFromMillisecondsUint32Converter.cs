namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

/// <summary>
/// Converts between array of bytes in uint32 representation in milliseconds and <see cref="uint"/> in seconds.
/// </summary>
internal class SecondsFromMillisecondsUint32Converter : BaseSettingsHelperConverter<uint> {
    /// <summary>
    /// Default value on convert failure.
    /// </summary>
    private static readonly uint DefaultValueOnException;

    /// <summary>
    /// Default instance of converter. 
    /// </summary>
    private static ISettingsHelperConverter? defaultInstance;

    /// <summary>
    /// Gets a singleton instance of converter for conversion from array of bytes in uint32 representation in 
    /// milliseconds and <see cref="uint"/> in seconds. For more details <see cref="SecondsFromMillisecondsUint32Converter"/>. 
    /// </summary>
    public static ISettingsHelperConverter Default => defaultInstance ??= new SecondsFromMillisecondsUint32Converter();

    /// <summary>
    /// Initializes a new instance of the <see cref="SecondsFromMillisecondsUint32Converter"/> class.
    /// </summary>
    protected SecondsFromMillisecondsUint32Converter() {
    }

    /// <summary>
    /// Reads the first four bytes as milliseconds and rounds to whole seconds, so 1499 ms gives 1
    /// and 1500 ms gives 2. Sub-second precision is lost on the round trip.
    /// </summary>
    protected override uint FromHexString(byte[] byteArray) => (uint)Math.Round(BitConverter.ToUInt32(byteArray, 0) / 1000.0);

    /// <summary>
    /// Zero seconds is the value shown when decoding falls back.
    /// </summary>
    protected override uint FromDefaultValue() => DefaultValueOnException;

    /// <summary>
    /// Multiplies by 1000 in uint arithmetic. For example 5 seconds is written as 5000 ms.
    /// </summary>
    protected override byte[] ToByteArray(uint value) => BitConverter.GetBytes(value * 1000);
}
