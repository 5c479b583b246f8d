/*
 * Turns firmware build bytes into a short date string through STMFirmwareDateVersion, decoding
 * from offset 0. The reverse direction throws NotSupportedException.
 */
#nullable enable
using IglaLib;
using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters
{
    /// <summary>
    /// Конвертртер из массива байтов в структуру с датоным временем сборки ПО
    /// </summary>
    internal class ByteArrayIglaFirmwareBuildDataConverter : BaseSettingsHelperConverter<string>
    {
        private static ISettingsHelperConverter? defaultInstance;
        /// <summary>
        /// Computed once at type initialization, so this fallback text is default(DateTime)
        /// formatted with the culture current at that moment.
        /// </summary>
        private static readonly string DefaultDateTimeString = default(DateTime).ToShortDateString();
        public static ISettingsHelperConverter Default => defaultInstance ??= new ByteArrayIglaFirmwareBuildDataConverter();

        private ByteArrayIglaFirmwareBuildDataConverter()
        {
        }

        protected override string FromDefaultValue() => string.Empty;

        protected override string FromHexString(byte[] byteArray)
        {
            var result = STMFirmwareDateVersion.FromHexData(byteArray, 0);

            // A null parse result shows the fallback date text, while an exception during parsing
            // shows an empty string through the base class.
            return result?.Date.ToShortDateString() ?? DefaultDateTimeString;
        }

        protected override byte[] ToByteArray(string value) => throw new NotSupportedException();
    }
}
