using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

/// <summary>
/// Методы расширения для <see cref="ResetDeviceSettingsFlags"/>
/// </summary>
public static class ResetUserSettingsFlagsExtensions
{
    /// <summary>
    /// Быстрая проверка наличия нужных флагов в коллекции
    /// </summary>
    /// <param name="self">Текущий экземпляр</param>
    /// <param name="flag">Флаг</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagFast(this ResetDeviceSettingsFlags self, ResetDeviceSettingsFlags flag)
    {
        // Every bit of flag must be set in self; with flag equal to zero this is always true.
        return (self & flag) == flag;
    }
}
