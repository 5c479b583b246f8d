namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;

using System.Linq;
using System.Threading.Tasks;
using System.Reactive;
using DORNEVAN.Common.Async;
using Reactive;
using Sidecar.Tags;
using Reactive.Ui;
using Reactive.Ui.ComponentModel;
using Reactive.Ui.Input;

/// <summary>
/// A named, tagged group of settings. Each added setting is also registered with the shared change
/// tracker.
/// </summary>
public class SettingGroupViewModel : ObservableViewModel
{
    private readonly ISettingsChangeTracker settingsChangedTracker;
    
    private readonly ObservableTwoWayCollection<SettingRepresentationalViewModel> settingCollection;

    public SettingGroupViewModel(ISettingsChangeTracker settingsChangedTracker, 
        IObservable<string> collectionNameObservable, SettingCollectionTags collectionTag)
    {
        // The tracker is required, because AddSetting and Cleanup forward every setting to it.
        this.settingsChangedTracker = settingsChangedTracker ?? throw new ArgumentNullException(nameof(settingsChangedTracker));

        settingCollection = new ObservableTwoWayCollection<SettingRepresentationalViewModel>(TaskEx.MainThreadContext);
        Name = PropertyFactory.CreateProxyOneWayPropertyNotifyOnMain(collectionNameObservable).DisposeWithin(RegisterSubscription);
        Tags = collectionTag;

        Collection = new ObservableOneWayCollection<SettingRepresentationalViewModel>(
                settingCollection.ToCollectionChanged(), 
                new(), 
                TaskEx.MainThreadScheduler)
            .DisposeWithin(RegisterSubscription);

        LoadSettingsFromGroup = CommandFactory
            .FromTask(LoadSettingsFromGroupFuncAsync)
            .DisposeWithin(RegisterSubscription);
    }

    public IObservableOneWayProperty<string> Name { get; }
        
    public SettingCollectionTags Tags { get; }

    public void AddSetting(SettingRepresentationalViewModel viewModel)
    {
        if (viewModel is null)
        {
            throw new ArgumentNullException(nameof(viewModel));
        }
        // Tracking starts after the add is queued on the main-thread scheduler. This means the
        // change state may be observed before the item appears in Collection.
        settingCollection.AddOnScheduler(viewModel);

        settingsChangedTracker.StartTracking(viewModel);
    }

    /// <summary>
    /// Performs a cleanup operation to release or reset resources associated with the setting group view model.
    /// </summary>
    /// <remarks>
    /// This method iterates over the collection of setting view models, processing each item to stop tracking changes, remove it from the collection, and release its resources.
    /// It also disposes of any additional resources held by the setting group and ensures proper cleanup of the settingCollection.
    /// </remarks>
    public void Cleanup()
    {
        // Iterates backwards, because each pass removes the current item from the collections
        // being indexed.
        for (var i = Collection.Count - 1; i >= 0; i--)
        {
            var settingViewModel = Collection[i];

            // Tracking stops before disposal, so the tracker is not left holding a subscription to
            // a disposed view model.
            settingsChangedTracker.StopTracking(settingViewModel);

            settingCollection.RemoveOnScheduler(settingViewModel);

            settingViewModel.Dispose();
        }

        Collection.Dispose();
        settingCollection.Dispose();
    }

    public ObservableOneWayCollection<SettingRepresentationalViewModel> Collection { get; }

    public IAsyncRelayCommand<Unit, Unit> LoadSettingsFromGroup { get; }
    
    private async Task LoadSettingsFromGroupFuncAsync(CancellationToken ct)
    {
        // A snapshot, so settings added or removed during the load do not change which settings
        // are loaded.
        var settingsList = settingCollection.ToList();
        var settingsListSize = settingsList.Count;
        if (settingsListSize == 0)
        {
            return;
        }

        for (var i = 0; i < settingsListSize; i++)
        {
            var settingViewModel = settingsList[i];
            // Marks this load as the first one before the device read starts.
            settingViewModel.FirstTimeLoad.TurnOn();

            // Each setting is awaited before the next one starts, so settings load from the device
            // strictly one after another.
            await settingViewModel.AcquireRemoteData.ExecuteAsync(Unit.Default, false);
        }
    }
}
