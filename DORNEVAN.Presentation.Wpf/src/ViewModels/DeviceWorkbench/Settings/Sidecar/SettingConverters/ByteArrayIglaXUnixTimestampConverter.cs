/*
 * Shows a device timestamp as a local short date and time. It reads a little-endian 32-bit count
 * of seconds since the Unix epoch. Encoding back throws NotSupportedException.
 */
#nullable enable
using System;
using System.Buffers.Binary;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters
{
    /// <summary>
    /// Конвертер из массива байтов в UNIX дату
    /// </summary>
    internal class ByteArrayIglaXUnixTimestampConverter : BaseSettingsHelperConverter<string>
    {
        private static readonly DateTime defaultTime = new DateTime(1970, 1, 1);
        private static ISettingsHelperConverter? defaultInstance;
        public static ISettingsHelperConverter Default => defaultInstance ??= new ByteArrayIglaXUnixTimestampConverter();

        protected ByteArrayIglaXUnixTimestampConverter() { }

        protected override string FromDefaultValue() => string.Empty;

        protected override string FromHexString(byte[] byteArray)
        {
            // Only the first four bytes are read. A shorter array throws, and the base class then
            // shows an empty string, so an empty input, decoded as the one-byte default, always
            // ends up empty.
            var unixTimestamp = BinaryPrimitives.ReadUInt32LittleEndian(byteArray);
            // defaultTime has Unspecified kind, and ToLocalTime treats that as UTC before shifting
            // it to the local time zone.
            var receivedTime = defaultTime.AddSeconds(unixTimestamp).ToLocalTime();
            var date = receivedTime.ToShortDateString();
            var time = receivedTime.ToShortTimeString();
            return $"{date} {time}";
        }

        protected override byte[] ToByteArray(string value) => throw new NotSupportedException();
    }
}
