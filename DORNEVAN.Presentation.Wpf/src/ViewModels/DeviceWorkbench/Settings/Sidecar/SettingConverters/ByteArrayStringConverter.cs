/*
 * Shows bytes as upper-case hex without the "0x" prefix the preamble converter adds. It parses hex
 * text back to bytes through FromHexString, so ConvertBack works here.
 */
#nullable enable
using DORNEVAN.Common;
using DORNEVAN.Common.Text;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters
{
    /// <summary>
    /// Конвертер из массива байтов в HEX
    /// </summary>
    internal class ByteArrayStringConverter : BaseSettingsHelperConverter<string>
    {
        private static ISettingsHelperConverter? defaultInstance;
        public static ISettingsHelperConverter Default => defaultInstance ??= new ByteArrayStringConverter();

        protected ByteArrayStringConverter() { }

        protected override string FromHexString(byte[] byteArray)
        {
            return HexConverter.ToString(byteArray, HexConverter.Casing.Upper);
        }

        protected override string FromDefaultValue() => string.Empty;
        /// <summary>
        /// Blank text arrives here as null, because ConvertBack maps whitespace-only strings to
        /// default(string).
        /// </summary>
        protected override byte[] ToByteArray(string value) => value.FromHexString();
    }
}
