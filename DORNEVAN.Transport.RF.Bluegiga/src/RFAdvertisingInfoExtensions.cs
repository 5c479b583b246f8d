/*
 * Reads the device name, the presence of a DFU service and the device type out of parsed
 * advertising records. An empty OptionalValue is returned when the needed record is absent or
 * unusable. GetDeviceType and GetAdvertisingName look only at the first record of their type, so
 * later records of that type are ignored.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System.Buffers.Binary;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// методы для обработки информации намерени
/// </summary>
static class RFAdvertisingInfoExtensions {

    /// <summary>
    /// чтение из рекламной информации типа устройства (производитель и тип устройства/модификации)
    /// </summary>
    public static OptionalValue<DEVICE> GetDeviceType(this IEnumerable<AdvertisingData> self) {
        AdvertisingData? adv = self.FirstOrDefault(adv => adv.Type == AdvertisingDataType.ManufacturerSpecificData);

        if (adv == null) {
            return OptionalValue.None<DEVICE>();
        }

        const ushort vid = 0xFFFF; // Наш идентификатор.

        // Only records with manufacturer id 0xFFFF are read; any other id gives None.
        if (adv.GetManufacturerId() != vid) {
            return OptionalValue.None<DEVICE>();
        }

        var data = adv.GetManufacturerData().AsReadOnlySpan();

        // The payload must start with 0 and have a second byte, which is cast to DEVICE.
        // Manufacturer data [00, 05] gives (DEVICE)5, while [01, 05] or [00] gives None.
        if (data.Length >= 2 && data[0] == 0) {
            return OptionalValue.Some((DEVICE)data[1]);
        }

        return OptionalValue.None<DEVICE>();
    }

    /// <summary>
    /// чтение из рекламной информации имени устройства
    /// </summary>
    public static OptionalValue<string> GetAdvertisingName(this IEnumerable<AdvertisingData> self) {
        AdvertisingData? adv = self.FirstOrDefault(adv => adv.Type == AdvertisingDataType.CompleteLocalName);

        if (adv == null) {
            return OptionalValue.None<string>();
        }

        string name = adv.ToAsciiString();

        // A name made only of whitespace counts as absent, which lets
        // BluegigaAdvertisingInfoService fall back to scan-response data.
        if (string.IsNullOrWhiteSpace(name)) {
            return OptionalValue.None<string>();
        }

        return OptionalValue.Some(name);
    }

    /// <summary>
    /// проверка, является ли устройство устройством ДФУ (доступен ли сервес)
    /// </summary>
    public static OptionalValue<bool> GetDFUService(this IEnumerable<AdvertisingData> self) {
        AdvertisingData? adv = self.Where(adv => adv.Type switch {
            AdvertisingDataType.IncompleteListOf16bitServiceUuids or
            AdvertisingDataType.CompleteListOf16bitServiceUuids => true,
            _ => false
        }).Where(adv => ServiceUuid.AcceptableService(adv.Data)).FirstOrDefault();

        // Never returns Some(false): either a 16-bit UUID list holds an accepted service or the
        // result is empty.
        if (adv == null) {
            return OptionalValue.None<bool>();
        }

        return OptionalValue.Some(true);
    }
}
