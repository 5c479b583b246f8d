/*
 * Range details for ulong values with the Uint64 converter. By default the step is 1, ticks and
 * numbers are shown, and the current value is hidden.
 */
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class ListUint64SettingsDetails : ListSettingDetails<ulong>
	{
		public ListUint64SettingsDetails(
			ulong valueMin,
			ulong valueMax,
			ulong valueStep = 1,
			bool ticks = true,
			bool numbers = true,
			bool currentValue = false
		) : base(Uint64SettingsHelperConverter.Default, valueMin, valueMax, valueStep, ticks, numbers, currentValue)
		{
		}
	}
}
