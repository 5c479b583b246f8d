/*
 * Shows bytes as upper-case hex with a "0x" prefix, optionally reversing the byte order first. Two
 * shared instances cover both orders, and encoding back throws NotSupportedException.
 */
#nullable enable
using DORNEVAN.Common.Text;
using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters
{
    /// <summary>
    /// Конвертер из байтов в HEX
    /// </summary>
    internal class ByteArrayIglaPreambuleConverter : BaseSettingsHelperConverter<string>
    {
        private readonly bool flippedBytes;
        private static ISettingsHelperConverter? defaultInstance;
        private static ByteArrayIglaPreambuleConverter? defaultFlippedInstance;

        public static ISettingsHelperConverter Default => defaultInstance ??= new ByteArrayIglaPreambuleConverter(false);
        /// <summary>
        /// Typed as the concrete class rather than the interface, unlike Default.
        /// </summary>
        public static ByteArrayIglaPreambuleConverter DefaultFlipped => defaultFlippedInstance ??= new ByteArrayIglaPreambuleConverter(true);

        protected ByteArrayIglaPreambuleConverter(bool flippedBytes)
        {
            this.flippedBytes = flippedBytes;
        }

        protected override string FromHexString(byte[] byteArray)
        {
            if (flippedBytes)
            {
                // The in-place reversal only touches the copy made by the base class. For the
                // bytes 0x12 then 0x34, the flipped instance encodes 0x34 first and 0x12 second.
                Array.Reverse(byteArray);
            }

            var result = HexConverter.ToString(byteArray, HexConverter.Casing.Upper);

            return $"0x{result}";
        }

        protected override string FromDefaultValue() => string.Empty;
        protected override byte[] ToByteArray(string value) => throw new NotSupportedException();
    }
}
