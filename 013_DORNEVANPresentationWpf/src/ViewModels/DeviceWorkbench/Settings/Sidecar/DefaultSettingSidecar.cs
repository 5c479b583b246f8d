using System;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	/// <summary>
	/// Immutable description of one setting: its label stream, unique name, optional tag and force
	/// mode, display details and how it talks to the device.
	/// </summary>
	public class DefaultSettingSidecar : ISettingSidecar
	{
		public IObservable<string>Name { get; }

		public SettingUniqueName UniqueName { get; }

		public SettingTags Tag { get; }

		public ForceMode CurrentForceMode { get; }

		public ISettingDetails SettingDetails { get; }

		public ISettingDeviceInteroperability DeviceInteroperability { get; }

		public DefaultSettingSidecar(
			IObservable<string>nameObservable,
			SettingUniqueName uniqueName,
			ISettingDeviceInteroperability deviceInteroperability,
			ISettingDetails settingDetails,
			ForceMode forceMode = ForceMode.Unset,
			SettingTags tag = SettingTags.None)
		{
			// Values are stored without null checks, so a null here only fails when a consumer
			// uses it.
			Name = nameObservable;
			UniqueName = uniqueName;
			Tag = tag;
			CurrentForceMode = forceMode;
			SettingDetails = settingDetails;
			DeviceInteroperability = deviceInteroperability;
		}
	}
}
