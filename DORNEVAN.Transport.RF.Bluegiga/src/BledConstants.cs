namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// константы для работы с bluetooth
/// </summary>
static class BledConstants {

    /// <summary>
    /// максимальная поддерживаемая единица передачи
    /// </summary>
    public const int AttMaximumTransmissionUnit = 20;

    /// <summary>
    /// код успешного завершения подключения к ДФУ
    /// </summary>
    public const int ButtonlessSwitchSuccessCode = 0x1;

    /// <summary>
    /// таймаут ожидания выполнения какой-либо операции
    /// </summary>
    public static readonly TimeSpan OperationTimeout = TimeSpan.FromSeconds(5);

    /// <summary>
    /// таймаут рестарта устройства
    /// </summary>
    public static readonly TimeSpan DeviceRestartTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// таймаут подключения
    /// </summary>
    public static readonly TimeSpan DeviceConnectionTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// уникальный идентификатор характиристики клиентских настроек
    /// </summary>
    public static readonly byte[] CharacteristicClientConfigUuid = [0x2, 0x29];

    /// <summary>
    /// уникальный идентификатор характиристики пользовательского описания
    /// </summary>
    public static readonly byte[] CharacteristicUserDescriptionUuid = [0x1, 0x29];

    /// <summary>
    /// уникальный идентификатор характиристики
    /// </summary>
    public static readonly byte[] CharacteristicUuid = [0x3, 0x28];

    /// <summary>
    /// уникальный идентификатор сервиса
    /// </summary>
    public static readonly byte[] ServiceUuid = [0x0, 0x28];

    /// <summary>
    /// нет значения конфигурации клиента
    /// </summary>
    public static readonly byte[] CccValueNone = new byte[2];

    /// <summary>
    /// уведомляющее значение конфигурации клиента
    /// </summary>
    public static readonly byte[] CccValueNotification = [0x1, 0x0];

    /// <summary>
    /// рекомендующее значение конфигурации клиента
    /// </summary>
    public static readonly byte[] CccValueIndication = [0x2, 0x0];

    /// <summary>
    /// запрос перехода в ДФУ
    /// </summary>
    public static readonly byte[] CEnterDFU = [0x1];
}
