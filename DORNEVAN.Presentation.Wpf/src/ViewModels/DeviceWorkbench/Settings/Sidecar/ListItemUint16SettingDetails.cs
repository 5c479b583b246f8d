/*
 * List-item details for ushort values, using the shared Uint16 converter, with presentation type
 * List.
 */
using System.Collections.Generic;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class ListItemUint16SettingDetails : ListItemSettingDetails<ushort>
	{
		public ListItemUint16SettingDetails(IReadOnlyList<ITextAndValueObject<ushort>>list) : base(Uint16SettingsHelperConverter.Default, list)
		{
		}
	}
}
