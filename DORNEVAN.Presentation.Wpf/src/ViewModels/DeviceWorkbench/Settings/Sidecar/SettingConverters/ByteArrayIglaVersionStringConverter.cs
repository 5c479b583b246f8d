/*
 * Formats the main firmware version as "Major.Minor" from a NumericVersion parsed over the whole
 * array. Encoding back throws NotSupportedException.
 */
#nullable enable
using IglaLib;
using DORNEVAN.Common.Text;
using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters
{
    /// <summary>
    /// Преобразование байтов в версию основного ПО фонаря
    /// </summary>
    internal class ByteArrayIglaVersionStringConverter : BaseSettingsHelperConverter<string>
    {
        /// <summary>
        /// Shown when parsing returns null. This differs from the empty string the base class shows
        /// after a parsing exception.
        /// </summary>
        private static readonly string DefaultNumericVersion = "<unknown>";
        private static ISettingsHelperConverter? bytesVersionStringConverter;

        public static ISettingsHelperConverter IglaVersionString =>
            bytesVersionStringConverter ??= new ByteArrayIglaVersionStringConverter();

        private ByteArrayIglaVersionStringConverter() { }

        protected override string FromDefaultValue() => string.Empty;

        protected override string FromHexString(byte[] byteArray)
        {
            var result = NumericVersion.FromHexData(byteArray, 0, byteArray.Length);

            // Only MajorVersion and MinorVersion appear in the text, so major 4 with minor 12 is
            // shown as "4.12".
            return result == null
                ? DefaultNumericVersion
                : ZeroString.Format("{0}.{1}", result.MajorVersion, result.MinorVersion);
        }

        protected override byte[] ToByteArray(string value) => throw new NotSupportedException();
    }
}
