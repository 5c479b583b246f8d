/*
 * Range details for ushort values with the Uint16 converter. By default the step is 1, ticks and
 * numbers are shown, and the current value is hidden.
 */
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class ListUint16SettingsDetails : ListSettingDetails<ushort>
	{
		public ListUint16SettingsDetails(
			ushort valueMin,
			ushort valueMax,
			ushort valueStep = 1,
			bool ticks = true,
			bool numbers = true,
			bool currentValue = false
		) : base(Uint16SettingsHelperConverter.Default, valueMin, valueMax, valueStep, ticks, numbers, currentValue)
		{
		}
	}
}
