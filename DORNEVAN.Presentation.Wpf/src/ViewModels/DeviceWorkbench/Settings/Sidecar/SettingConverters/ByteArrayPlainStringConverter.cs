/*
 * Converts between bytes and text as UTF-8 in both directions, so ConvertBack works for this
 * converter. An empty input decodes the base class's single zero byte into a one-character string.
 */
#nullable enable
using System.Text;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters
{
    /// <summary>
    /// Конвертер из массива байтов в строку
    /// </summary>
    internal class ByteArrayPlainStringConverter : BaseSettingsHelperConverter<string>
    {
        private static ISettingsHelperConverter? defaultInstance;
        public static ISettingsHelperConverter Default => defaultInstance ??= new ByteArrayPlainStringConverter();

        protected ByteArrayPlainStringConverter() { }

        protected override string FromHexString(byte[] byteArray) => Encoding.UTF8.GetString(byteArray);
        protected override string FromDefaultValue() => string.Empty;
        protected override byte[] ToByteArray(string value) => Encoding.UTF8.GetBytes(value);
    }
}
