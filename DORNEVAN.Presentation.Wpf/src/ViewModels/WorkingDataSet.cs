/*
 * Holds application-wide UI state as reactive properties and keeps it in step with session
 * settings and mediator notifications. Two private boolean sources, one fed by the
 * working-reference counter and one by the UI-blurring flag, are ORed into GlobalBlockingStatus.
 * CanRunAnyAction and the previous/current GlobalWorkingStatus pair are derived from that result.
 * Changes to the default interface type and the selected firmware path are deduplicated and
 * written back to settings on the thread pool. Callers bracket work with ScopedWorking or
 * ScopedUIBlurring, whose Dispose undoes the matching Add, and Dispose releases every property and
 * subscription through one CompositeDisposable.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Common.Settings;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Reactive.Notifiers;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;
using DORNEVAN.Transport;
using Author.GlobalConf;
using Microsoft.Extensions.Options;
using ModernWpf.Controls;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;

namespace DORNEVAN.Presentation.Wpf.ViewModels
{
    public class WorkingDataSet : IDisposable
    {
        private const int DefaultReferenceCountOnNoWork = 0;
        private const int DefaultReferenceCountOnNoUIBlurring = 0;
        
        /// <summary>
        /// Owns the properties and subscriptions created in the constructor, so a single Dispose
        /// tears them all down together.
        /// </summary>
        private readonly CompositeDisposable compositeDisposables;
        private readonly DORNEVAN.Reactive.Ui.ComponentModel.ObservableTwoWayProperty<bool> globalBlockingStatusFromReferences;
        private readonly DORNEVAN.Reactive.Ui.ComponentModel.ObservableTwoWayProperty<bool> globalBlockingStatusFromUIBlurring;
        private readonly DORNEVAN.Reactive.Ui.ComponentModel.ObservableTwoWayProperty<string> currentFirmwarePath;
        private readonly ProxyDeviceProperties proxyDeviceProperties;

        /// <summary>
        /// Number of open working scopes, changed only through Interlocked so Add and Remove may
        /// run on any thread.
        /// </summary>
        private int globalBlockReferences;
        /// <summary>
        /// Used as a 0/1 flag rather than a count, because Add and Remove exchange it to 1 and 0
        /// instead of incrementing and decrementing.
        /// </summary>
        private int globalUIBlurringReferences;

        public WorkingDataSet(MediatorService mediator, 
            IEnvironmentService environmentService, 
            IOptions<ApplicationSessionSettings> applicationSettings,
            ISettingsInteropService settingsProvider)
        {
            if (applicationSettings is null)
            {
                throw new ArgumentNullException(nameof(applicationSettings));
            }

            if (settingsProvider is null)
            {
                throw new ArgumentNullException(nameof(settingsProvider));
            }
            
            this.compositeDisposables = new CompositeDisposable();
            this.globalBlockingStatusFromReferences = new DORNEVAN.Reactive.Ui.ComponentModel.ObservableTwoWayProperty<bool>(TaskEx.MainThreadScheduler).DisposeWith(this.compositeDisposables);
            this.globalBlockingStatusFromUIBlurring = new DORNEVAN.Reactive.Ui.ComponentModel.ObservableTwoWayProperty<bool>(TaskEx.MainThreadScheduler).DisposeWith(this.compositeDisposables);
            // Starts from the last saved firmware file, so the selection survives a restart.
            this.currentFirmwarePath = new DORNEVAN.Reactive.Ui.ComponentModel.ObservableTwoWayProperty<string>(TaskEx.MainThreadScheduler, applicationSettings.Value.LastUsedFirmwareFile).DisposeWith(this.compositeDisposables);
            this.proxyDeviceProperties = new ProxyDeviceProperties();

            this.NavigatePaneStatus = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(NavigationViewPaneDisplayMode.Auto).DisposeWith(this.compositeDisposables);
            // True exactly when the pane mode is Auto; the initial true matches the Auto value set
            // on the line above.
            this.OpenLeftPaneOnAllPages = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(NavigatePaneStatus.Select(e => e == NavigationViewPaneDisplayMode.Auto), initialValue: true).DisposeWith(this.compositeDisposables);
            
            // True when either source is true; for example, no working references but an active
            // blur still blocks.
            this.GlobalBlockingStatus = PropertyFactory
                .CreateLightweightOneWayPropertyNotifyOnMain(
                    this.globalBlockingStatusFromReferences.CombineLatest(this.globalBlockingStatusFromUIBlurring, Functors.BinaryOrOperator)
                    ).DisposeWith(this.compositeDisposables);

            this.CanRunAnyAction = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(GlobalBlockingStatus.SelectInverted()).DisposeWith(this.compositeDisposables);

            // Scan keeps the last two mapped values. For blocking values false, true, false the
            // pairs are (Default, Default), (Default, HasWork), (HasWork, Default), so subscribers
            // can tell a start from an end of work.
            this.GlobalWorkingStatus = PropertyFactory.CreateProxyOneWayPropertyNotifyOnMain(
                 this.GlobalBlockingStatus.Select(status => status ? DORNEVAN.Presentation.Wpf.ViewModels.GlobalWorkingStatus.HasWork : DORNEVAN.Presentation.Wpf.ViewModels.GlobalWorkingStatus.Default)
                                      .Scan((DORNEVAN.Presentation.Wpf.ViewModels.GlobalWorkingStatus.Default, DORNEVAN.Presentation.Wpf.ViewModels.GlobalWorkingStatus.Default),
                                            (acc, curr) => (acc.Item2, curr))
                ).DisposeWith(this.compositeDisposables);

            // Current and default start from the same saved transport, so
            // IsCurrentInterfaceDefault starts true; only changes to DefaultInterfaceType are
            // persisted below.
            this.CurrentInterfaceType = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(applicationSettings.Value.CurrentTransport, PropertyMode.RaiseLatestValueOnSubscribe).DisposeWith(this.compositeDisposables);
            this.DefaultInterfaceType = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(applicationSettings.Value.CurrentTransport, PropertyMode.RaiseLatestValueOnSubscribe).DisposeWith(this.compositeDisposables);

            // Upper-cases each advertised name from the proxy properties and shows an empty string
            // until the first change arrives.
            this.CurrentDeviceName = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(Observable.Create<string>((obs) =>
            {
                var subscription = proxyDeviceProperties.DeviceAdvertisingName.WatchChanges.Subscribe(e =>
                {
                    obs.OnNext(e.ToUpper());
                });


                return Disposable.Create(() =>
                {
                    obs.OnCompleted();
                    subscription.Dispose();
                });
            }), string.Empty).DisposeWith(this.compositeDisposables);

            this.IsCurrentInterfaceDefault = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(
                this.CurrentInterfaceType.CombineLatest(this.DefaultInterfaceType, Functors.EqualityOptimized)
                ).DisposeWith(this.compositeDisposables);

            // Pairs each value with the one before it, seeded with default(PHY_IFACE_TYPE), and
            // drops repeats. With values A, A, B only A and then B are saved; a first value equal
            // to the enum default is never saved.
            this.DefaultInterfaceType
                .Scan((default(PHY_IFACE_TYPE), default(PHY_IFACE_TYPE)), (acc, curr) => acc.Item2.AsValueTupleOptimized(curr))
                .Where((e) => e.Item1 != e.Item2)
                .Select(e => e.Item2)
                .ObserveOn(TaskEx.ThreadPoolContext)
                .SubscribeAsync((v, ct) => settingsProvider.UpdateAsync(applicationSettings, s => s.CurrentTransport = v, ct))
                .DisposeWith(this.compositeDisposables);

            // Same dedupe as above, seeded with nulls: paths "x", "x", "y" save "x" once and then
            // "y". String != compares content, and a first null value is skipped.
            this.CurrentFirwarePath
                .Scan(((string)null, (string)null), (acc, curr) => acc.Item2.AsValueTuple(curr))
                .Where(e => e.Item1 != e.Item2)
                .Select(e => e.Item2)
                .ObserveOn(TaskEx.ThreadPoolContext)
                .SubscribeAsync((v, ct) => settingsProvider.UpdateAsync(applicationSettings, s => s.LastUsedFirmwareFile = v, ct))
                .DisposeWith(this.compositeDisposables);

            // The service-site link is offered only when IsAwVersion returns false.
            this.NavigateServiceSiteAvailable = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(!environmentService.IsAwVersion()).DisposeWith(this.compositeDisposables);
            this.NavigateServiceSiteCommand = CommandFactory.FromFunc(() =>
            {
                // Branding picks the target address; any other link type throws inside the
                // command, so it fails instead of returning a Uri.
                var returnUrl = environmentService.SelectNavigatingLinkTypeFromBranding() switch
                {
                    NavigatingLinkType.DefaultVersion => "http://service-default.example/",
                    NavigatingLinkType.ExportVersion => "http://service-export.example/",
                    _ => throw new InvalidOperationException("Navigation link available only for export/default versions")
                };

                return new Uri(returnUrl);
            }).DisposeWith(this.compositeDisposables);

            this.SettingsWorkNotifier = new BusyNotifier(TaskEx.MainThreadScheduler).DisposeWith(this.compositeDisposables);
            // Emits nothing until both the interface type and a status notification have arrived.
            // Notifications for other interfaces are dropped, and repeated statuses are
            // suppressed.
            this.SingleShotDeviceManagerStatus = this.CurrentInterfaceType
                .CombineLatest(mediator
                .ObserveNotificationsAsReactive<CurrentDeviceManagerStatusChangeNotification>(), 
                (dev, status) => dev.AsValueTuple(status))
                .Where(e => e.Item1 == e.Item2.Inteface)
                .Select(e => e.Item2.CurrentStatus)
                .DistinctUntilChanged();
            // Shares one upstream subscription among all subscribers and replays every status seen
            // so far to late subscribers; the upstream is disconnected when the last subscriber
            // leaves.
            this.ReplayingDeviceManagerStatus = this.SingleShotDeviceManagerStatus.Replay().RefCount();
            
            // Passes this instance as state, so the handler reaches the proxy properties through
            // self when each device configuration change arrives.
            mediator.ObserveNotifications<WorkingDataSet, DeviceConfigurationChangeCommand>(this, (self, cmd) => self.proxyDeviceProperties.UpdateFromDeviceProperties(cmd.DeviceProperties))
                .DisposeWith(this.compositeDisposables);
        }

        public IObservable<DeviceManagerStatus> ReplayingDeviceManagerStatus {
            get;
        }

        public IObservable<DeviceManagerStatus> SingleShotDeviceManagerStatus { 
            get; 
        }

        public IObservableTwoWayProperty<NavigationViewPaneDisplayMode> NavigatePaneStatus
        {
            get;
        }

        public IObservableTwoWayProperty<bool> OpenLeftPaneOnAllPages { 
            get; 
        }

        public IObservableOneWayProperty<bool> CanRunAnyAction
        {
            get;
        }

        public IObservableOneWayProperty<bool> GlobalBlockingStatus
        {
            get;
        }
        public IObservableOneWayProperty<bool> UIBluringStatus => this.globalBlockingStatusFromUIBlurring;

        public IObservableOneWayProperty<(GlobalWorkingStatus previous, GlobalWorkingStatus current)> GlobalWorkingStatus
        { 
            get; 
        }

        public IObservableTwoWayProperty<PHY_IFACE_TYPE> CurrentInterfaceType
        {
            get;
        }

        public IObservableTwoWayProperty<PHY_IFACE_TYPE> DefaultInterfaceType
        {
            get;
        }
        
        public IObservableOneWayProperty<bool> IsCurrentInterfaceDefault { 
            get; 
        }
        
        public IObservableOneWayProperty<string> CurrentDeviceName {
            get;
        }

        public IObservableOneWayProperty<string> CurrentFirwarePath => currentFirmwarePath;

        public IDeviceProperties CurrentDeviceProperties => this.proxyDeviceProperties;

        public IObservableOneWayProperty<bool> NavigateServiceSiteAvailable
        {
            get;
        }

        public IAsyncRelayCommand<Unit, Uri> NavigateServiceSiteCommand
        {
            get;
        }

        /// <summary>
        /// Setting the value updates CurrentFirwarePath and feeds the persistence pipeline, which
        /// skips the save if the path is unchanged.
        /// </summary>
        public void SetSelectedFirmware(string firmwarePath)
        {
            this.currentFirmwarePath.Value = firmwarePath;
        }

        /// <summary>
        /// The status is set to true on every call whose increment yields a positive count, not
        /// only on the first.
        /// </summary>
        public void AddWorkingReference()
        {
            if (Interlocked.Increment(ref this.globalBlockReferences) > 0)
            {
                this.globalBlockingStatusFromReferences.Value = true;
            }
        }

        /// <summary>
        /// Blocking clears only when the count falls to zero or below; with two open scopes, the
        /// first removal leaves 1 and the UI stays blocked.
        /// </summary>
        public void RemoveWorkingReference()
        {
            if (Interlocked.Decrement(ref this.globalBlockReferences) <= 0)
            {
                this.globalBlockingStatusFromReferences.Value = false;
            }
        }

        /// <summary>
        /// Raises the blur only on the 0 to 1 transition; a second Add while the flag is set
        /// changes nothing.
        /// </summary>
        public void AddUIBlurringReference()
        {
            //if no one scope is running -> means you can start blur UI and block action controls
            if (Interlocked.Exchange(ref this.globalUIBlurringReferences, 1) == 0)
            {
                this.globalBlockingStatusFromUIBlurring.Value = true;
            }
        }

        /// <summary>
        /// The first Remove clears the blur no matter how many Adds came before it; with two nested
        /// blurring scopes, the inner scope's Dispose already unblurs.
        /// </summary>
        public void RemoveUIBlurringReference()
        {
            //if any scope is running -> means you can stop blur UI only for first finished scope and unblock action controls
            if (Interlocked.Exchange(ref this.globalUIBlurringReferences, 0) > 0)
            {
                this.globalBlockingStatusFromUIBlurring.Value = false;
            }
        }

        /// <summary>
        /// The returned object adds a reference now and removes one per Dispose call, so dispose it
        /// exactly once.
        /// </summary>
        public IDisposable ScopedWorking()
        {
            return new ScopedWorkingReference(this);
        }

        public IDisposable ScopedUIBlurring()
        { 
            return new ScopedUIBlurringReference(this);
        }

        public BusyNotifier SettingsWorkNotifier
        {
            get;
        }

        /// <summary>
        /// Disposes all properties and pipelines registered in the composite, which also stops the
        /// settings write-back subscriptions.
        /// </summary>
        public void Dispose()
        {
            this.compositeDisposables.Dispose();
        }

        /// <summary>
        /// Ties a working reference to a using block: Add runs in the constructor and Remove runs
        /// in Dispose.
        /// </summary>
        private class ScopedWorkingReference : IDisposable
        {
            private readonly WorkingDataSet workingDataSet;

            public ScopedWorkingReference(WorkingDataSet workingDataSet)
            {
                this.workingDataSet = workingDataSet ?? throw new ArgumentNullException(nameof(workingDataSet));
                this.workingDataSet.AddWorkingReference();
            }

            public void Dispose()
            {
                this.workingDataSet.RemoveWorkingReference();
            }
        }

        private class ScopedSettingsWorkingReference : IDisposable
        {
            private readonly WorkingDataSet workingDataSet;

            public ScopedSettingsWorkingReference(WorkingDataSet workingDataSet)
            {
                this.workingDataSet = workingDataSet ?? throw new ArgumentNullException(nameof(workingDataSet));
                this.workingDataSet.AddWorkingReference();
            }

            public void Dispose()
            {
                this.workingDataSet.RemoveWorkingReference();
            }
        }

        /// <summary>
        /// Ties UI blurring to a using block; because of the flag semantics, nested scopes do not
        /// stack.
        /// </summary>
        private class ScopedUIBlurringReference : IDisposable
        {
            private readonly WorkingDataSet workingDataSet;

            public ScopedUIBlurringReference(WorkingDataSet workingDataSet)
            {
                this.workingDataSet = workingDataSet ?? throw new ArgumentNullException(nameof(workingDataSet));
                this.workingDataSet.AddUIBlurringReference();
            }

            public void Dispose()
            {
                this.workingDataSet.RemoveUIBlurringReference();
            }
        }
    }
}
