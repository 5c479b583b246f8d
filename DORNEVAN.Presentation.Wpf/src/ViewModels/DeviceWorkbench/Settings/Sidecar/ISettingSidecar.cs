/*
 * Bundles a setting's observable display name, unique name, tag, force mode, details, and device
 * interop object.
 */
using System;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public interface ISettingSidecar
{
    IObservable<string> Name { get; }

    SettingUniqueName UniqueName { get; }

    SettingTags Tag { get; }

    ForceMode CurrentForceMode { get; }

    ISettingDetails SettingDetails { get; }

    ISettingDeviceInteroperability DeviceInteroperability { get; }
}
