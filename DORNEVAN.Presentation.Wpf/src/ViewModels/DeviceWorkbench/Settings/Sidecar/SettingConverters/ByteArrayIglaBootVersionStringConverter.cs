/*
 * Turns a three-byte boot firmware version into display text. Encoding back is not supported and
 * throws NotSupportedException.
 */
#nullable enable
using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters
{
    /// <summary>
    /// Конвертер из байтов в версию бут-ПО фонаря
    /// </summary>
    internal class ByteArrayIglaBootVersionStringConverter : BaseSettingsHelperConverter<string>
    {
        private static ISettingsHelperConverter? bytesVersionStringConverter;
        public static ISettingsHelperConverter IglaVersionString =>
            bytesVersionStringConverter ??= new ByteArrayIglaBootVersionStringConverter();

        protected ByteArrayIglaBootVersionStringConverter() { }

        protected override string FromDefaultValue() => string.Empty;

        protected override string FromHexString(byte[] byteArray)
        {
            var minor = byteArray[0];
            var major = byteArray[1];
            var patch = byteArray[2];
            // The bytes are printed in reverse order, so {3, 1, 2} becomes "2.1.3". Fewer than
            // three bytes throws, and the base class turns that into an empty string.
            return $"{patch}.{major}.{minor}";
        }

        protected override byte[] ToByteArray(string value) => throw new NotSupportedException();
    }
}
