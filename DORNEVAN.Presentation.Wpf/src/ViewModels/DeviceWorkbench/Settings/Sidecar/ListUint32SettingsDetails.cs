/*
 * Range details for uint values with the Uint32 converter. By default the step is 1, ticks and
 * numbers are shown, and the current value is hidden.
 */
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class ListUint32SettingsDetails : ListSettingDetails<uint>
	{
		public ListUint32SettingsDetails(
			uint valueMin,
			uint valueMax,
			uint valueStep = 1,
			bool ticks = true,
			bool numbers = true,
			bool currentValue = false
		) : base(Uint32SettingsHelperConverter.Default, valueMin, valueMax, valueStep, ticks, numbers, currentValue)
		{
		}
	}
}
