/*
 * List-item details for byte values, using the shared Uint8 converter, with presentation type
 * List.
 */
using System.Collections.Generic;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class ListItemUint8SettingDetails : ListItemSettingDetails<byte>
	{
		public ListItemUint8SettingDetails(IReadOnlyList<ITextAndValueObject<byte>>list) : base(Uint8SettingsHelperConverter.Default, list)
		{
		}
	}
}
