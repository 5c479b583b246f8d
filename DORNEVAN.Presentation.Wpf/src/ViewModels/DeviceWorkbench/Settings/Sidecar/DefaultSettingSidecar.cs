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

		/// <summary>
		/// The factory pieces name the interop and details either model/details or
		/// getSetParamDeviceInteroperability/settingDetails; one of each pair is given.
		/// </summary>
		public DefaultSettingSidecar(
			IObservable<string>title,
			SettingUniqueName uniqueName,
			ISettingDeviceInteroperability? model = null,
			ISettingDetails? details = null,
			ForceMode forceMode = ForceMode.Unset,
			SettingTags tag = SettingTags.None,
			ISettingDeviceInteroperability? getSetParamDeviceInteroperability = null,
			ISettingDetails? settingDetails = null)
		{
			// Values are stored without null checks, so a null here only fails when a consumer
			// uses it.
			Name = title;
			UniqueName = uniqueName;
			Tag = tag;
			CurrentForceMode = forceMode;
			SettingDetails = (details ?? settingDetails)!;
			DeviceInteroperability = (model ?? getSetParamDeviceInteroperability)!;
		}

		/// <summary>
		/// The plain get/set of one parameter, also written as new(server, paramId).
		/// </summary>
		public DefaultSettingSidecar(
			IObservable<string>title,
			SettingUniqueName uniqueName,
			DefaultGetSetParamDeviceInteroperability model,
			ISettingDetails details,
			ForceMode forceMode = ForceMode.Unset,
			SettingTags tag = SettingTags.None)
			: this(title, uniqueName, (ISettingDeviceInteroperability)model, details, forceMode, tag)
		{
		}
	}
}
