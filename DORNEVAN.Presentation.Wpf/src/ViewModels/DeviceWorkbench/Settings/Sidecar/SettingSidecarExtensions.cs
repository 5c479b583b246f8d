/*
 * HasTag reports whether a sidecar carries any tag other than SettingTags.None, and throws for a
 * null sidecar.
 */
using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public static class SettingSidecarExtensions
	{
		public static bool HasTag(this ISettingSidecar self)
		{
			if(self == null)
			{
				throw new ArgumentNullException(nameof(self));
			}

			return self.Tag != DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags.SettingTags.None;
		}
	}
}
