using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Common.Settings
{
    /// <summary>
    /// Представляет конфигурационные данные текущего сеанса работы приложения.
    /// </summary>
    public sealed class ApplicationSessionSettings
    {
        /// <summary>
        /// Текущий тип интерфейса связи, выбранный в программе.
        /// </summary>
        public PHY_IFACE CurrentTransport { get; set; }

        /// <summary>
        /// Возвращает или задаёт ранее открываемую пользователем папку с файлами программным обеспечением при опросе устройств базовой станции (изделий-приёмников) массового производства.
        /// </summary>
        public string LastUsedFirmwareFolder { get; set; }

        /// <summary>
        /// Возвращает или задаёт ранее открываемую пользователем папку с файлами программным обеспечением при опросе ведомых радиоустройств (изделий-адаптеров) массового производства.
        /// </summary>
        public string LastUsedRadioFirmwareFolder { get; set; }

        /// <summary>
        /// Возвращает или задаёт ранее открываемый пользователем файл с программным обеспечением при опросе устройств базовой станции (изделий-приёмников) массового производства.
        /// </summary>
        public string LastUsedFirmwareFile { get; set; }

        /// <summary>
        /// Возвращает или задаёт ранее открываемый пользователем файл с программным обеспечением при опросе ведомых радиоустройств (изделий-адаптеров) массового производства.
        /// </summary>
        public string LastUsedRadioFirmwareFile { get; set; }

        /// <summary>
        /// Возвращает или задаёт ранее открываемую пользователем папку для предустановленных настроек устройства.
        /// </summary>
        public string LastUsedSettingsFolder { get; set; }
    }
}
