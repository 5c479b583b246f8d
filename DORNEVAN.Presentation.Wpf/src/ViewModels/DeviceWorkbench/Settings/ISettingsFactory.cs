/*
 * Picks the setting collection groups suitable for a device, based on its device properties.
 */
using System.Collections.Generic;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;

public interface ISettingsFactory
{
    IEnumerable<SettingCollectionGroup> SelectSuitableSettingsForDevice(IDeviceProperties deviceProperties);
}
