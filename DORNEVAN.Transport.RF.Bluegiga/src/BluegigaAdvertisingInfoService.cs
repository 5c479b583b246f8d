using Author.GlobalConf;
using DORNEVAN.Common;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// хранит информацию об устройстве, принятую при сканировании
/// </summary>
sealed class BluegigaAdvertisingInfoService : IAdvertisingDataService {

    /// <summary>
    /// имя устройства
    /// </summary>
    public string LocalName { get; }

    /// <summary>
    /// является ли ДФУ
    /// </summary>
    public bool IsDFU { get; }

    /// <summary>
    /// тип устройства (модификация)
    /// </summary>
    public DEVICE? DeviceType { get; }

    /// <summary>
    /// чтение информации об устройстве из оповещений устройства (устло имя устройства, осуществляет ли устройство вход в ДФУ, тип устройства)
    /// </summary>
    public BluegigaAdvertisingInfoService(IReadOnlyList<AdvertisingData> advertisingData, IReadOnlyList<AdvertisingData> scanResponseData) {
        ArgumentNullException.ThrowIfNull(advertisingData);

        OptionalValue<string> name = advertisingData.GetAdvertisingName();

        // The name is taken from the advertising data first, and the scan response is read only
        // when that gives none. An empty string remains if neither has a name.
        LocalName = name.ValueOr(string.Empty);

        if (string.IsNullOrEmpty(LocalName)) {
            name = scanResponseData.GetAdvertisingName();
            LocalName = name.ValueOr(string.Empty);
        }

        // DFU is read only from the advertising data and the device type only from the scan
        // response. A missing value gives false or null.
        OptionalValue<bool> isDFU = advertisingData.GetDFUService();

        IsDFU = isDFU.ValueOr(false);

        OptionalValue<DEVICE> deviceType = scanResponseData.GetDeviceType();

        DeviceType = deviceType.Match(t => t, () => default(DEVICE?));
    }
}
