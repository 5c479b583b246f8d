/*
 * List-item details for uint values, built with the shared Uint32 converter, with presentation
 * type List.
 */
using System.Collections.Generic;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class ListItemUint32SettingDetails : ListItemSettingDetails<uint>
	{
		public ListItemUint32SettingDetails(IReadOnlyList<ITextAndValueObject<uint>>list) : base(Uint32SettingsHelperConverter.Default, list)
		{
		}
	}
}
