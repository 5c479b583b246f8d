/*
 * Builds the settings page for the current device and runs bulk apply and cancel over edited
 * settings. When the view appears, a scheduled task fetches device properties, asks the factory
 * for suitable groups, and creates a group view model and then one
 * SettingRepresentationalViewModel per sidecar in it. Apply saves, and cancel re-reads from the
 * device, on every view model the change tracker reports as changed, running them concurrently.
 * Button visibility follows the tracker, and the processing flag follows the shared work notifier
 * that each setting's commands mark. When the view disappears, the groups are removed, cleaned up
 * and disposed, and the tracker is cleared.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings
{
    public class SettingsViewModel : ObservableViewModel
    {
        private readonly MediatorService mediator;
        private readonly ISettingsChangeTracker settingsChangedTracker;
        private readonly ISettingsFactory settingsFactory;
        private readonly WorkingDataSet workingDataSet;

        public SettingsViewModel(
            MediatorService mediator,
            ISettingsChangeTracker settingsChangedTracker,
            ISettingsFactory settingsFactory,
            WorkingDataSet workingDataSet)
        {
            this.mediator = mediator ?? throw new System.ArgumentNullException(nameof(mediator));
            this.settingsChangedTracker = settingsChangedTracker ?? throw new System.ArgumentNullException(nameof(settingsChangedTracker));
            this.settingsFactory = settingsFactory ?? throw new System.ArgumentNullException(nameof(settingsFactory));
            this.workingDataSet = workingDataSet ?? throw new System.ArgumentNullException(nameof(workingDataSet));

            Groups = new ObservableTwoWayCollection<SettingGroupViewModel>(TaskEx.MainThreadContext)
                .DisposeWithin(RegisterSubscription);

            SaveAllRemoteData = CommandFactory
                .FromTask(SaveAllRemoteDataFuncAsync)
                .DisposeWithin(RegisterSubscription);

            CancelCommand = CommandFactory
                .FromTask(CancelFuncAsync)
                .DisposeWithin(RegisterSubscription);

            // The apply and cancel buttons mirror the tracker's changed-settings stream directly.
            ShowApplyCancelButtons = PropertyFactory
                .CreateProxyOneWayPropertyNotifyOnMain(settingsChangedTracker.ChangedSettingsObservable)
                .DisposeWithin(RegisterSubscription);

            // Reflects the same notifier that each setting's acquire and save tasks start and end,
            // so it shows whether any setting is talking to the device.
            IsSettingsManagementProcessing = PropertyFactory
                .CreateProxyOneWayPropertyNotifyOnMain(workingDataSet.SettingsWorkNotifier)
                .DisposeWithin(RegisterSubscription);
        }

        protected override void OnViewAppeared(System.Collections.Generic.ICollection<System.IDisposable> disposables)
        {
            // Initialization runs as a scheduled task tied to this view model, and its handle is
            // registered for disposal with the view's subscriptions.
            disposables.Add(TaskEx.RunScheduled(TaskEx.DefaultFactory, this, RunSettingsInitialization));
        }

        protected override void OnViewDisappeared()
        {
            // Walks backwards so removing items does not shift the indices still to be visited.
            for (int i = Groups.Count - 1; i >= 0; i--)
            {
                SettingGroupViewModel item = Groups[i];
                Groups.RemoveOnScheduler(item);

                item.Cleanup();
                item.Dispose();
            }

            settingsChangedTracker.Cleanup();
        }

        public ObservableTwoWayCollection<SettingGroupViewModel> Groups { get; }

        public IObservableOneWayProperty<bool> ShowApplyCancelButtons { get; }

        public IObservableOneWayProperty<bool> IsSettingsManagementProcessing { get; }

        public AsyncRelayCommand<System.Reactive.Unit, System.Reactive.Unit> SaveAllRemoteData { get; }

        public AsyncRelayCommand<System.Reactive.Unit, System.Reactive.Unit> CancelCommand { get; }

        private Task SaveAllRemoteDataFuncAsync(CancellationToken ct)
        {
            // Saves run concurrently and the returned task completes when all of them finish; with
            // no changed settings it completes at once.
            return Task.WhenAll(settingsChangedTracker
                .GetChangedViewModels()
                .Select(c => c.SaveRemoteData.ExecuteAsync(System.Reactive.Unit.Default, false)));
        }

        private Task CancelFuncAsync(CancellationToken ct)
        {
            // Cancelling discards edits by re-reading each changed setting from the device, which
            // resets its snapshot and save state.
            return Task.WhenAll(settingsChangedTracker
                .GetChangedViewModels()
                .Select(c => c.AcquireRemoteData.ExecuteAsync(System.Reactive.Unit.Default, false)));
        }

        private static async Task RunSettingsInitialization(SettingsViewModel self, CancellationToken ct)
        {
            // get device properties
            IDeviceProperties properties = await self.mediator
                .GetCurrentDevicePropertiesAsync(ct).FreeContext();

            // Cancellation is checked between steps and simply returns, leaving any groups already
            // added in place.
            if (ct.IsCancellationRequested)
                return;

            foreach (SettingCollectionGroup group in self.settingsFactory.SelectSuitableSettingsForDevice(properties))
            {
                if (ct.IsCancellationRequested)
                    return;

                var sidecarGroupViewModel = new SettingGroupViewModel(self.settingsChangedTracker, group.Name, group.Tag);
                // The group is added before its settings are created, so it appears in the view
                // while it is being filled.
                self.Groups.AddOnScheduler(sidecarGroupViewModel);

                foreach (ISettingSidecar childSetting in group.Collection)
                {
                    if (ct.IsCancellationRequested)
                        return;

                    // Every setting shares this page's mediator and working data set, so their
                    // work shows in IsSettingsManagementProcessing.
                    var sidecarViewModel = new SettingRepresentationalViewModel(self.mediator, childSetting, self.workingDataSet);
                    sidecarGroupViewModel.AddSetting(sidecarViewModel);
                }
            }
        }
    }
}
