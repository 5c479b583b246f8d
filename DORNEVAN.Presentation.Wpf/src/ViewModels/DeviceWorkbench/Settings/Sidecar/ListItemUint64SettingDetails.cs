/*
 * List-item details for ulong values, built with the shared Uint64 converter, with presentation
 * type List.
 */
using System.Collections.Generic;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class ListItemUint64SettingDetails : ListItemSettingDetails<ulong>
	{
		public ListItemUint64SettingDetails(IReadOnlyList<ITextAndValueObject<ulong>>list) : base(Uint64SettingsHelperConverter.Default, list)
		{
		}
	}
}
