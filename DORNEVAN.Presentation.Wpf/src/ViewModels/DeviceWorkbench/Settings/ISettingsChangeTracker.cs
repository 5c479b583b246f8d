/*
 * Tracks setting view models registered through StartTracking, publishes a changed flag, and lists
 * the view models that changed.
 */
using System;
using System.Collections.Generic;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;

public interface ISettingsChangeTracker : IDisposable
{
    IObservable<bool> ChangedSettingsObservable { get; }

    void StartTracking(SettingRepresentationalViewModel viewModel);

    void StopTracking(SettingRepresentationalViewModel viewModel);

    IEnumerable<SettingRepresentationalViewModel> GetChangedViewModels();

    void Cleanup();
}
