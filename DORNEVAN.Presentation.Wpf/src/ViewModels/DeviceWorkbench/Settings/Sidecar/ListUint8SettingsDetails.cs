/*
 * Range details for byte values with the Uint8 converter. By default the step is 1, ticks and
 * numbers are shown, and the current value is hidden.
 */
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class ListUint8SettingsDetails : ListSettingDetails<byte>
	{
		public ListUint8SettingsDetails(
			byte valueMin,
			byte valueMax,
			byte valueStep = 1,
			bool ticks = true,
			bool numbers = true,
			bool currentValue = false
		) : base(Uint8SettingsHelperConverter.Default, valueMin, valueMax, valueStep, ticks, numbers, currentValue)
		{
		}
	}
}
