/*
 * Runs device discovery for one transport type and lets the user connect to a found device. The
 * refresh command clears the previous results and asks the mediator to scan. Mediator
 * notifications add each newly seen device to DiscoveredDevices, and each added device's Connect
 * stream is wired to stop scanning and attach. The per-device connect subscriptions share
 * discoveredDevicedDisposables, which each refresh clears. Each attach outcome is pushed to
 * ConnectoToDeviceRequested, and a scan starts whenever the view appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Reactive;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;
using DORNEVAN.Transport;
using Author.GlobalConf;
using Microsoft.Extensions.DependencyInjection;
using static DORNEVAN.Common.ReactiveExtensions;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection
{
    public abstract class AbstractDeviceDetectorViewModel : ObservableViewModel
    {
        /// <summary>
        /// Milliseconds the refresh command keeps running after the scan reply; a reply after 300
        /// ms keeps the command busy for about 2.3 s in total.
        /// </summary>
        private const int DefailtTimeoutBeforeAllowRefresh = 2000;

        private readonly MediatorService mediator;
        private readonly CompositeDisposable discoveredDevicedDisposables = new();
        /// <summary>
        /// Each attach attempt publishes its success flag here; a plain Subject replays nothing, so
        /// only current subscribers see it.
        /// </summary>
        private readonly ISubject<bool> connectoToDeviceRequested = new Subject<bool>();

        public AbstractDeviceDetectorViewModel(IServiceProvider serviceProvider, PHY_IFACE_TYPE transportType)
        {
            _ = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));

            mediator = serviceProvider.GetRequiredService<MediatorService>();

            WorkingDataSet = serviceProvider.GetRequiredService<WorkingDataSet>();

            // True for Waiting, None or NoDevices and false for any other status.
            DeviceNotFoundNotification = PropertyFactory.CreateProxyOneWayPropertyNotifyOnMain(WorkingDataSet.ReplayingDeviceManagerStatus
                .Select(e => e is DeviceManagerStatus.Waiting or DeviceManagerStatus.None or DeviceManagerStatus.NoDevices));

            RefreshDevicesCommand = CommandFactory
                .FromTask(DefaultObservables.True, OnStartDeviceScanning)
                .DisposeWithin(RegisterSubscription);

            // Inverts IsExecutingCommand, so this is true while the command is idle and false
            // while a refresh runs.
            IsRefreshDevicesRunningNotifier = PropertyFactory
                .CreateLightweightOneWayPropertyNotifyOnMain(RefreshDevicesCommand.ObserveProperty(c => c.IsExecutingCommand).SelectInverted())
                .DisposeWithin(RegisterSubscription);

            CommunicationInterface = transportType;

            SelectedDevice = PropertyFactory
                .CreateLightweightTwoWayPropertyNotifyOnMain<DiscoveredDeviceViewModel?>(initialValue: null)
                .DisposeWithin(RegisterSubscription);

            DiscoveredDevices = new ObservableTwoWayCollection<DiscoveredDeviceViewModel>(TaskEx.MainThreadContext);

            // Each added device gets its Connect subscription on the thread pool; these
            // subscriptions are released when OnStartDeviceScanning clears
            // discoveredDevicedDisposables.
            DiscoveredDevices.ObserveAddChanged().ObserveOn(TaskEx.ThreadPoolContext)
                .Subscribe(OnSubscribeToDeviceConnection)
                .DisposeWithin(RegisterSubscription);

            // The handler is static and receives this instance as its self argument.
            mediator.ObserveNotifications<AbstractDeviceDetectorViewModel, DeviceStateChangeCommand>(this, DeviceDiscovered)
                .DisposeWithin(RegisterSubscription);
        }

        protected override void OnViewAppeared(ICollection<IDisposable> disposables)
        {
            // Each time the view appears a refresh is scheduled; the scheduled task is disposed
            // along with the view's disposables.
            TaskEx.RunScheduled(TaskEx.DefaultFactory, this, static (self) => self.RefreshDevicesCommand.ExecuteAsync(Unit.Default, false), TaskCreationOptions.None)
                .DisposeWith(disposables);
        }

        protected WorkingDataSet WorkingDataSet { get; }

        public PHY_IFACE_TYPE CommunicationInterface { get; }

        public IObservableOneWayProperty<bool> IsRefreshDevicesRunningNotifier { get; }

        public IObservable<bool> ConnectoToDeviceRequested => connectoToDeviceRequested;

        public IObservableTwoWayProperty<DiscoveredDeviceViewModel?> SelectedDevice { get; }

        public ObservableTwoWayCollection<DiscoveredDeviceViewModel> DiscoveredDevices { get; }

        public IObservableOneWayProperty<bool> DeviceNotFoundNotification { get; }

        public IAsyncRelayCommand<Unit, bool> RefreshDevicesCommand { get; }

        private async Task<bool> OnStartDeviceScanning(CancellationToken ct)
        {
            // Dropping the connect subscriptions first means devices from the old list can no
            // longer start an attach once they are disposed.
            discoveredDevicedDisposables.Clear();

            // The selection is cleared before the devices are disposed, so it never points at a
            // disposed device.
            if (SelectedDevice.Value is not null)
                SelectedDevice.Value = null;

            foreach (var existed in DiscoveredDevices)
                existed.Dispose();
            DiscoveredDevices.ClearOnScheduler();

            var reposnse = await mediator
                .StartScanningForDevicesAsync(CommunicationInterface, true, ct)
                .FreeContext();
            // Cancelling ct ends the delay with a TaskCanceledException rather than returning a
            // result.
            await Task.Delay(DefailtTimeoutBeforeAllowRefresh, ct);

            // The command's result depends only on the scan reply; the delay does not change it.
            return reposnse.Success;
        }

        private void OnSubscribeToDeviceConnection(DiscoveredDeviceViewModel viewModel)
        {
            _ = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

            viewModel.Connect.SubscribeAsync(OnDeviceConnectAsync).DisposeWith(discoveredDevicedDisposables);
        }

        private async Task OnDeviceConnectAsync(PhysicalAddress address, CancellationToken ct)
        {
            // Scanning is stopped before the attach; the stop call's result is not checked.
            await mediator.StopScanningForDevicesAsync(ct).FreeContext();

            var response = await mediator.AttachToDeviceAsync(CommunicationInterface, address, ct).FreeContext();
            // If stopping or attaching throws, nothing is published for this attempt.
            connectoToDeviceRequested.OnNext(response.Success);
        }

        private static void DeviceDiscovered(AbstractDeviceDetectorViewModel self, DeviceStateChangeCommand deviceStateChangeModel)
        {
            var properties = deviceStateChangeModel.Properties;
            // Notifications for any other transport type are ignored by this instance.
            if ((deviceStateChangeModel.Interface) != self.CommunicationInterface)
                return;

            // Matching is by address value, so a repeat notification for a listed address adds
            // nothing; because refresh clears the list, each address appears once per scan.
            var existed = self.DiscoveredDevices.FirstOrDefault(e => Equals(e.Address.Value, properties.DeviceAddress.Value));
            var isExists = existed is not null;
            if (isExists)
                return;

            // The add raises the add-changed event that wires the new device's Connect stream.
            self.DiscoveredDevices.AddOnScheduler(new DiscoveredDeviceViewModel(properties));
        }
    }
}
