using IglaLib;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data
{
    /// <summary>
    /// Реализует управляющую структуру для задания параметров команды сброса настроек устройства.
    /// </summary>
    public readonly record struct ResetSettingsData(bool IncludeHardware);
}
