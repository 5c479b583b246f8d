/*
 * Details for a setting picked from a fixed list of text and value items, presented as List unless
 * another type is given.
 */
using System.Collections.Generic;
using System.Linq;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public abstract class ListItemSettingDetails<TInt> : BaseSettingDetails where TInt : struct
	{
		public IEnumerable<ITextAndValueObject<TInt>>Items { get; }

		protected ListItemSettingDetails(
			ISettingsHelperConverter converter,
			IReadOnlyList<ITextAndValueObject<TInt>>list,
			PresentAsDataType type = PresentAsDataType.List) : base(type, converter)
		{
			// Items is a new List built from the argument, so later changes to the caller's list
			// do not appear here. A null list throws from Select.
			Items = list.Select(e => e).ToList();
		}
	}
}
