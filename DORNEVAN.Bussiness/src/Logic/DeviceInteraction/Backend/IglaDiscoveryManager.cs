using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DeviceCaps = DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties.DeviceCaps;
using DeviceAdvancedOptionsCaps = DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties.DeviceAdvancedOptionsCaps;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines;
using DORNEVAN.Common;
using DORNEVAN.Common.Collections;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Threading;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;

using Author.GlobalConf;


using Gress;

using IglaLib;

using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

/// <summary>
///     Implementation of Discovery routine for IGLA lowlevel devices using PHY
///     hardware.
/// </summary>
[SuppressMessage("Major Bug", "S2376:Write-only properties should not be used", Justification = "Write-only by design")]
internal sealed class IglaDiscoveryManager : IDisposable
{
    #region Private fields

    private readonly IDeviceManagerProvider deviceManagerProvider;
    private readonly IDeviceNameDiscovererProvider deviceNameDiscovererProvider;
    private readonly IDeviceDiscovererProvider deviceDiscovererProvider;
    private readonly ILogger<IglaDiscoveryManager> logger;
    private readonly IDisposable lowLevelDeviceSubscription;
    private readonly IDisposable currentStatusSubscription;
    /// <summary>
    /// Count 1 with maximum 1: only one device discovery runs at a time across all devices and
    /// interfaces. A second release beyond the maximum throws.
    /// </summary>
    private readonly SemaphoreSlim discoverySemaphore = new SemaphoreSlim(1, 1);

    private readonly Subject<ILowLevelDeviceManager> deviceManagerObservable = new Subject<ILowLevelDeviceManager>();

    /// <summary>
    /// Holds only devices whose discovery ended as Accepted. GetDeviceByAddress looks up only this
    /// set.
    /// </summary>
    private readonly ConcurrentHashSet<IglaDevice> discoveredDevices = new ConcurrentHashSet<IglaDevice>();

    /// <summary>
    /// Devices whose discovery is in flight. StopBackgroundDiscovery waits on this set becoming
    /// empty.
    /// </summary>
    private readonly ConcurrentHashSet<IglaDevice> discoveringDevice = new ConcurrentHashSet<IglaDevice>();

    /// <summary>
    /// Every device that got past name discovery, whatever the outcome. It lets the same IglaDevice
    /// instance be reused when its low-level device is reported again. Plain list, so every access
    /// goes through gate.
    /// </summary>
    private readonly List<IglaDevice> knownDevices = new List<IglaDevice>();
    /// <summary>
    /// SpinLock is a mutable struct, so this field must stay non-readonly; otherwise locking would
    /// act on a copy. Passing true enables owner tracking, so re-entering on the same thread throws
    /// instead of spinning forever.
    /// </summary>
    private SpinLock gate = new SpinLock(true);

    /// <summary>
    /// Stored as int so that Volatile and Interlocked can be used; the property casts to and from
    /// PHY_IFACE.
    /// </summary>
    private int currentInterface;

    private PHY_IFACE CurrentInterface
    {
        get => (PHY_IFACE)Volatile.Read(in currentInterface);
        set => Interlocked.Exchange(ref currentInterface, (int)value);
    }

    /// <summary>
    /// Replaced rather than reset each time scanning stops, so discovery started after the swap
    /// gets a fresh, uncancelled token.
    /// </summary>
    private CancellationTokenSource? cancellationTokenSource = new CancellationTokenSource();

    #endregion //Private fields

    /// <summary>
    ///     Gets a value indicating whether the current instance has been
    ///     disposed.
    /// </summary>
    /// <value>
    ///     <see langword="true" /> if the current instance has been
    ///     disposed, <see langword="false" /> otherwise.
    /// </value>
    public bool IsDisposed { get; private set; }

    #region Constructor & Destructor

    public IglaDiscoveryManager([DisallowNull] MediatorService mediator, IDeviceManagerProvider deviceManagerProvider, [DisallowNull] IEnvironmentService environmentService, [DisallowNull] ILoggerFactory loggerFactory)
    {
        ArgumentNullException.ThrowIfNull(mediator);
        ArgumentNullException.ThrowIfNull(environmentService);
        ArgumentNullException.ThrowIfNull(loggerFactory);

        this.deviceManagerProvider = deviceManagerProvider ?? throw new ArgumentNullException(nameof(deviceManagerProvider));
        logger = loggerFactory.CreateLogger<IglaDiscoveryManager>();

        deviceNameDiscovererProvider = new DefaultDeviceNameDiscovererProvider(logger, environmentService);
        deviceDiscovererProvider = new DefaultDeviceDiscoveryProvider(mediator, environmentService, logger);
        deviceManagerObservable = new Subject<ILowLevelDeviceManager>();

        // Each manager pushed by StartScanningOnAsync becomes the source of found devices. Switch
        // drops the DeviceFound stream of the previous manager, so only devices of the latest
        // interface are discovered. Disposing the subscription completes the outer sequence.
        lowLevelDeviceSubscription = Observable.Create<IObservable<ILowLevelDevice>>(obs =>
            {
                IDisposable subscription = deviceManagerObservable
                    .Select(e => e.DeviceFound)
                    .SubscribeSafe(obs);

                return Disposable.Create(() =>
                {
                    obs.OnCompleted();
                    subscription.Dispose();
                });
            })
            .Switch().ObserveOn(TaskPoolScheduler.Default)
            .SubscribeAsync(async (device, cct) =>
            {
                // The token is read on every device, so a source swapped by
                // StopBackgroundDiscovery is picked up by later devices.
                if (cancellationTokenSource == null)
                {
                    return;
                }

                using CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cct, cancellationTokenSource.Token);

                // we reached cancel request by the time we constructing new cancellation token source
                if (linkedCts.IsCancellationRequested)
                {
                    return; // early bail out
                }

                // Both checks are quick filters only. The real serialisation of discovery happens
                // on discoverySemaphore inside RunDiscoverDeviceAsync.
                if (this.discoveredDevices.FirstOrDefault(d => ReferenceEquals(d.LowLevelDevice, device)) != null)
                {
                    return; // device is already added
                }

                // if the device is being discovered right now, don't start new discovery
                if (this.discoveringDevice.FirstOrDefault(d => ReferenceEquals(d.LowLevelDevice, device)) != null)
                {
                    return;
                }

                IglaDevice iglaDevice;

                // Reusing a known instance keeps its state for a device that was seen before but
                // is no longer in discoveredDevices.
                using (gate.ScopedLock())
                {
                    IglaDevice? maybeKnownDevice = this.knownDevices.FirstOrDefault(dev => ReferenceEquals(dev.LowLevelDevice, device));

                    iglaDevice = maybeKnownDevice ?? IglaDevice.Create(device, loggerFactory);
                }

                // Found devices are fully reloaded with disconnect, scanning may be resumed
                // afterwards, and the device status is updated.
                await this.RunDiscoverDeviceAsync(iglaDevice, DeviceReloadFlags.ReloadAllWithDisconnect, true, true, linkedCts.Token);
            });
        // Pairs the fixed interface of each manager with its status stream. Observable.Return
        // emits once, so CombineLatest repeats that interface with every status. Switch drops the
        // statuses of a replaced manager, and each pair is published as a notification.
        currentStatusSubscription = Observable.Create<(IObservable<PHY_IFACE>, IObservable<DeviceManagerStatus>)>(obs =>
            {
                IDisposable subscription = deviceManagerObservable
                    .Select(e => ValueTupleBuilder.AsValueTuple<IObservable<PHY_IFACE>, IObservable<DeviceManagerStatus>>(
                                     Observable.Return(e.Interface),
                                     e.Status))
                    .SubscribeSafe(obs);

                return Disposable.Create(() =>
                {
                    obs.OnCompleted();
                    subscription.Dispose();
                });
            })
            .Select(e => Observable.CombineLatest(
                                                  e.Item1,
                                                  e.Item2,
                                                  (a, b) => ValueTupleBuilder.AsValueTuple(a, b)))
            .Switch()
            .SubscribeAsync(async (e, ct) =>
                                await mediator.PublishNotificationAsync(new CurrentDeviceManagerStatusChangeNotification(e.Item1, e.Item2), ct));
    }

    /// <summary>
    ///     Releases the subscriptions held by this instance.
    /// </summary>
    public void Dispose()
    {
        // Repeated calls do nothing.
        if (IsDisposed)
        {
            return;
        }

        OnDispose(true);

        IsDisposed = true;
    }

    #endregion

    #region Manage devices

    /// <summary>
    ///     Retrieves an <see cref="IglaDevice" /> by its physical address.
    /// </summary>
    /// <param name="address">The physical address to search for</param>
    /// <returns>
    ///     An <see cref="IglaDevice" /> representing the device at the
    ///     specified address, or <see langword="null" /> if the device is not
    ///     found.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IglaDevice? GetDeviceByAddress(PhysicalAddress address)
    {
        return discoveredDevices.FirstOrDefault(e => Equals(e.LowLevelDevice.Address, address));
    }

    /// <summary>
    ///     Asynchronously starts scanning for devices on the specified physical interface.
    /// </summary>
    /// <param name="iface">The physical interface on which to scan for devices.</param>
    /// <param name="ct">The cancellation token to cancel the scanning process.</param>
    /// <returns>
    ///     A task representing the result of the scanning process.
    /// </returns>
    public async ValueTask<Result> StartScanningOnAsync(PHY_IFACE iface, CancellationToken ct)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(IglaDiscoveryManager));
        }

        // The manager is published before scanning is signalled, so the subscriptions have
        // switched to its streams before devices are reported. CurrentInterface is recorded so
        // that StopScanningCurrent targets the same manager.
        ILowLevelDeviceManager? tgt = deviceManagerProvider.GetDeviceManager(iface);

        CurrentInterface = iface;
        deviceManagerObservable.OnNext(tgt);

        return await tgt.SignalStartScanningAsync(ct);
    }

    /// <summary>
    ///     Asynchronously stops scanning for devices on the current interface.
    /// </summary>
    /// <param name="cleanupCache">
    ///     <see langword="true"/> to clean up the device cache after stopping scanning, or <see langword="false"/> to keep the cache intact.
    /// </param>
    /// <returns>
    ///     A task representing the result of the asynchronous operation.
    /// </returns>
    public async ValueTask<Result> StopScanningCurrent(bool cleanupCache)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(IglaDiscoveryManager));
        }

        // Uses the interface last passed to StartScanningOnAsync. Before any start this is the
        // enum value 0.
        ILowLevelDeviceManager deviceManager = this.deviceManagerProvider.GetDeviceManager(CurrentInterface);

        // No caller token here, but StopScanning limits the wait to 1500 ms by itself.
        Result r = await StopScanning(deviceManager, CancellationToken.None);

        // When the stop signal fails, background discovery keeps running and the caches are left
        // untouched.
        if (!r)
        {
            return r;
        }

        // Order matters. Scanning is stopped first so no new devices arrive, then in-flight
        // discovery is cancelled and awaited, and only then is state cleared.
        await StopBackgroundDiscovery();

        CleanDiscoveryState(deviceManager, cleanupCache);

        return Result.Ok();
    }

    internal static async Task<Result> StopScanning(ILowLevelDeviceManager deviceManager, CancellationToken ct)
    {
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);

        // A manager that never answers holds the caller for at most 1.5 s. The caller's token can
        // still cancel earlier through the link.
        cts.CancelAfter(1500);

        Result r = await deviceManager.SignalStopScanningAsync(cts.Token);

        if (!r)
        {
            return new InvalidOperationException("Failed to send stop scanning signal to device manager", r.Exception);
        }

        return Result.Ok();
    }

    private async ValueTask StopBackgroundDiscovery()
    {
        if (cancellationTokenSource != null)
        {
            // Swap first, then cancel. Discovery that links after the swap gets the new token and
            // is not cancelled by this stop. The old source is disposed only after cancellation
            // has been signalled.
            CancellationTokenSource oldCancellationTokenSource = Interlocked.Exchange(ref cancellationTokenSource, new CancellationTokenSource());

            await oldCancellationTokenSource.CancelAsync();

            oldCancellationTokenSource.Dispose();
        }

        // wait until all the discoveries are completed
        if (!this.discoveringDevice.IsEmpty)
        {
            // Waits at most 5 seconds. If discoveries are still running by then, the method
            // returns anyway.
            SpinWait.SpinUntil(() => this.discoveringDevice.IsEmpty, TimeSpan.FromSeconds(5));
        }
    }

    /// <summary>
    /// With cleanupCache false nothing is cleared. Known devices are disposed and removed under
    /// gate, then accepted devices, then the manager's own cache.
    /// </summary>
    private void CleanDiscoveryState(ILowLevelDeviceManager deviceManager, bool cleanupCache)
    {
        if (cleanupCache)
        {
            using (gate.ScopedLock())
            {
                int l = this.knownDevices.Count;

                for (int i = 0; i < l; i++)
                {
                    this.knownDevices[i].Dispose();
                }

                this.knownDevices.Clear();
            }

            foreach (IglaDevice? disDevice in this.discoveredDevices)
            {
                disDevice.Dispose();
            }

            this.discoveredDevices.Clear();

            deviceManager.CleanDeviceCache();
        }
    }

    #endregion

    #region Private methods

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void OnDispose(bool isDisposing)
    {
        // Disposing the subscriptions runs the Disposable.Create callbacks, which complete the
        // outer sequences.
        this.lowLevelDeviceSubscription.Dispose();
        this.currentStatusSubscription.Dispose();
        this.cancellationTokenSource?.Dispose();
    }

    /// <summary>
    /// Adds nothing while the device is in bootloader mode. Advanced capabilities are only
    /// considered when advanced options are supported. KeyCalculationLearningMode is only checked
    /// once KeyCalculation was added.
    /// </summary>
    private void BuildDeviceCapabilities(IglaDevice device)
    {
        DeviceTypeIdentity deviceTypeIdentity = device.NRFDeviceType;

        // note: nor we neither bootloader actually knows info but NRF
        if (!device.BootloaderModeProperty.Value)
        {
            // Both firmware versions feed the checks below. Argument order differs between checks:
            // most take (stm, nrf), and the siren, TOR and alternative service button checks take
            // (nrf, stm).
            FirmwareNumericVersion nrfVersion = device.NRFVersionProperty.Value, stmVersion = device.STMVersionProperty.Value;

            bool advancedOptions = deviceTypeIdentity.IsAdvancedOptionsFeatureSupported(stmVersion, nrfVersion);

            if (deviceTypeIdentity.IsSettingsFeatureSupported(stmVersion, nrfVersion))
            {
                this.logger?.ZeroLogDebug("Caps: supports settings management");

                device.AddCoreCapability(DeviceCaps.Settings);
            }

            if (deviceTypeIdentity.IsKeyCalculationFeatureSupported())
            {
                this.logger?.ZeroLogDebug("Caps: autostart options");

                device.AddCoreCapability(DeviceCaps.KeyCalculation);

                if (deviceTypeIdentity.IsKeyCalculationLearningModeFeatureSupported())
                {
                    this.logger?.ZeroLogDebug("Caps: autostart key learning mode support");

                    device.AddCoreCapability(DeviceCaps.KeyCalculationLearningMode);
                }
            }

            if (advancedOptions)
            {
                this.logger?.ZeroLogDebug("Caps: supports advanced settings management");

                device.AddCoreCapability(DeviceCaps.AdvancedOptions);

                if (deviceTypeIdentity.IsSettingsResetSupported(stmVersion, nrfVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports settings reset");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.ResetUserSettings);
                }

                if (deviceTypeIdentity.IsKeyFobsPairingFeatureSupported())
                {
                    this.logger?.ZeroLogDebug("Caps: supports key fobs pairing");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.KeyFobsPairing);
                }

                if (deviceTypeIdentity.IsServiceModeFeatureSupported())
                {
                    this.logger?.ZeroLogDebug("Caps: supports service mode");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.ServiceMode);
                }

                if (deviceTypeIdentity.IsRunResetAllSettingsFeatureSupported(stmVersion, nrfVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports reset to default");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.ResetAllSettings);
                }

                if (deviceTypeIdentity.IsSettingsResetV0Supported(stmVersion, nrfVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports reset to default V0");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.ResetAllSettingsV0);
                }

                if (deviceTypeIdentity.IsLearningModeFeatureSupported(stmVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports ignore button learning");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.LearningMode);
                }

                if (deviceTypeIdentity.IsPanicButtonFeatureSupported(stmVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports panic button learning");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.PanicButton);
                }

                if (deviceTypeIdentity.IsPhonesPairingFeatureSupported(nrfVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports phones pairing");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.PhonesPairing);
                }

                if (deviceTypeIdentity.IsUserWarningButtonFeatureSupported(stmVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports user warning button learning");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.UserWarningButton);
                }

                if (deviceTypeIdentity.IsModernPairingFeatureSupported(nrfVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports key fobs and phones separate mode");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.ModernPairinig);
                }

                if (deviceTypeIdentity.IsDFUModeSupported(nrfVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports switch to DFU mode");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.DFUMode);
                }

                if (deviceTypeIdentity.IsSirenPairingSupported(nrfVersion, stmVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports SIREN BLE pairing");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.SirenPairing);
                }

                if (deviceTypeIdentity.IsTorBtPairingSupported(nrfVersion, stmVersion))
                {
                    this.logger?.ZeroLogDebug("Caps: supports TOR BLE pairing");

                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.TorBtPairing);
                }

                if (deviceTypeIdentity.IsAlternativeServiceButtonSupported(nrfVersion, stmVersion))
                {
                    device.AddAdvancedCapability(DeviceAdvancedOptionsCaps.UserAlternativeServiceButton);
                }
            }
        }
    }

    #endregion

    #region Discover

    /// <summary>
    ///     Asynchronously runs the discovery process for an IGLA device.
    /// </summary>
    /// <param name="iglaDevice">The IGLA device to discover.</param>
    /// <param name="flags">The flags to indicate the reload behavior of the device.</param>
    /// <param name="withDiscovery">
    ///     Indicates whether scanning is resumed after discovery.
    ///     Default is <c>false</c>.
    /// </param>
    /// <param name="updateDeviceStatus">Indicates whether the device status is updated.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    /// <returns>
    ///     A task that represents the asynchronous operation. The task
    ///     result contains the discovery result.
    /// </returns>
    public async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> RunDiscoverDeviceAsync(IglaDevice iglaDevice, DeviceReloadFlags flags, bool withDiscovery = false, bool updateDeviceStatus = false, CancellationToken cancellationToken = default)
    {
        if (IsDisposed)
        {
            return Result.ObjectDisposed<DeviceDispatcherDiscover<IglaDevice>>(nameof(IglaDiscoveryManager));
        }

        if (iglaDevice == null)
        {
            return Result.ArgumentNull<DeviceDispatcherDiscover<IglaDevice>>(nameof(iglaDevice));
        }

        bool locked = false;

        try
        {
            // locked becomes true only if the wait succeeded. The finally block then releases
            // exactly once, which keeps the count at or below 1.
            Result rlocked = await TaskEx.ToResult(this.discoverySemaphore.WaitAsync(cancellationToken), true);

            locked = rlocked;

            return await DiscoverAsync(iglaDevice, flags, withDiscovery, updateDeviceStatus, cancellationToken);
        }
        finally
        {
            if (locked)
            {
                // Result.Try keeps a failing release from throwing out of the finally block and
                // replacing the discovery result.
                _ = Result.Try(discoverySemaphore.Release);
            }
        }
    }

    /// <summary>
    ///     Discovers an <see cref="IglaDevice" /> and returns a <see cref="Result" /> indicating the outcome of the discovery.
    /// </summary>
    /// <param name="iglaDevice">
    ///     The <see cref="IglaDevice" /> to discover.
    /// </param>
    /// <param name="flags">
    ///     Discovery flags determine the operation flow (<see cref="DeviceReloadFlags" />),
    ///     including full device data reload, reload with disconnection, or reload after entering the service mode.
    /// </param>
    /// <param name="withScanning">
    ///     Determines whether scanning is resumed after the discovery.
    /// </param>
    /// <param name="cancellationToken">
    ///     The token to monitor for cancellation requests.
    /// </param>
    /// <returns>
    ///     A <see cref="Result{T}"/> obtained as the result of a discovery process,
    ///     where T is a <see cref="DeviceDispatcherDiscover{T}"/>.
    /// </returns>
    private async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverAsync(IglaDevice iglaDevice, DeviceReloadFlags flags, bool withScanning, bool updateDeviceStatus, CancellationToken cancellationToken)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(IglaDiscoveryManager));
        }

        // the flag is used to track that the device was pre-added to the discovering device set, so later we know for sure that we have to remove it from a list
        bool wasPreviouslyAddedToCache = false;

        // indicates whether the device was previously connected, so we need to reconnect it anyway
        bool lastConnectionStatus = false;

        // Add returns false if the device is already in the set. Only the caller that added it
        // removes it again, so it never clears another caller's in-flight marker.
        wasPreviouslyAddedToCache = this.discoveringDevice.Add(iglaDevice);

        // Starts with retry count 0. Zombied results are retried up to 3 times, so there are at
        // most 4 attempts.
        Result<DeviceDispatcherDiscover<IglaDevice>> rresult = await this.DiscoverReentrantAsync(iglaDevice, flags, 0, updateDeviceStatus, cancellationToken).ConfigureAwait(false);

        DeviceDispatcherDiscover<IglaDevice> discoveryResult;

        // we're not sure that so even fail means that the device not discovered and has zombie state
        // so we try to reconnect the device again
        if (!rresult)
        {
            // save connection status as a hint on broken non-graceful disconnection or broken rfkill lock (nor device access is lost now)
            bool hasDeviceConnection = iglaDevice.Connected;

            // we cannot operate even on one of low level device even
            await iglaDevice.LowLevelDevice.DisconnectAsync();

            // Connection state is read before DisconnectAsync, so it reflects the state during
            // discovery.
            lastConnectionStatus |= hasDeviceConnection;

            // this device is discarded cause a communication problem
            discoveryResult = new DeviceDispatcherDiscover<IglaDevice>(iglaDevice, DeviceDispatcherDiscoverStatus.Discarded);
        }
        else
        {
            discoveryResult = rresult.Value;

            // save previous connection state as a hint on broken non-graceful disconnection case
            lastConnectionStatus |= iglaDevice.Connected;
        }

        if (wasPreviouslyAddedToCache)
        {
            this.discoveringDevice.TryRemove(iglaDevice);
        }

        // Only Accepted devices become visible to GetDeviceByAddress and are skipped by later
        // found events.
        if (discoveryResult.Status == DeviceDispatcherDiscoverStatus.Accepted)
        {
            this.discoveredDevices.Add(iglaDevice);
        }

        // Scanning is resumed only if not cancelled, the manager is still scanning, it reports
        // that scanning must continue after a connect, and the device was connected during
        // discovery.
        if (withScanning && !cancellationToken.IsCancellationRequested)
        {
            ILowLevelDeviceManager deviceManager = iglaDevice.LowLevelDevice.Manager;

            // resume scanning
            if (deviceManager.IsInScanning && deviceManager.RequireScanningContinueAfterConnect && lastConnectionStatus)
            {
                await deviceManager.SignalStartScanningAsync(cancellationToken);
            }
        }

        return discoveryResult;
    }

    /// <summary>
    ///     Asynchronously discovers the parameters of the given IGLA device.
    /// </summary>
    /// <param name="iglaDevice">The IGLA device to discover.</param>
    /// <param name="flags">
    ///     The flags that specify how the device should be
    ///     discovered.
    /// </param>
    /// <param name="retryCount">
    ///     The number of times to retry the discovery in case of failure.
    /// </param>
    /// <param name="cancellationToken">
    ///     A cancellation token to cancel the operation.
    /// </param>
    /// <returns>
    ///     A task that represents the asynchronous operation. The value of
    ///     the task is the result of the discovery, as returned by the inner
    ///     <see cref="DiscoverReentrantAsync" /> method.
    /// </returns>
    private async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverReentrantAsync(IglaDevice iglaDevice, DeviceReloadFlags flags, int retryCount, bool updateDeviceStatus, CancellationToken cancellationToken)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(IglaDiscoveryManager));
        }

        Result<DeviceDispatcherDiscover<IglaDevice>> rdiscover = await DiscoverDeviceImplementationTask(iglaDevice, flags, updateDeviceStatus, cancellationToken);

        // quick exit if there're runtime errors
        if (!rdiscover)
        {
            return rdiscover.Exception;
        }

        DeviceDispatcherDiscover<IglaDevice> discoverResult = rdiscover.Value;

        // ok, return Accepted status instantly
        if (discoverResult.Status is DeviceDispatcherDiscoverStatus.Accepted)
        {
            return discoverResult;
        }

        // reenter
        if (discoverResult.Status is DeviceDispatcherDiscoverStatus.Zombied && retryCount < 3)
        {
            rdiscover = await DiscoverReentrantAsync(iglaDevice, flags, retryCount + 1, updateDeviceStatus, cancellationToken).ConfigureAwait(false);

            if (!rdiscover)
            {
                return rdiscover.Exception;
            }

            discoverResult = rdiscover.Value;
        }

        return discoverResult;
    }

    [SuppressMessage("maintainability", "S3776:Cognitive Complexity of methods should not be too high", Justification = "TODO: Need refactoring")]
    private async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverDeviceImplementationTask(IglaDevice iglaDevice, DeviceReloadFlags flags, bool updateDeviceStatus, CancellationToken cancellationToken)
    {
        // A cancelled run is reported as Discarded, not as an error, so it is never retried.
        if (cancellationToken.IsCancellationRequested)
        {
            return new DeviceDispatcherDiscover<IglaDevice>(iglaDevice, DeviceDispatcherDiscoverStatus.Discarded);
        }

        IDeviceNameDiscoverer deviceNameDiscoverer = this.deviceNameDiscovererProvider.QueryFromDevice(iglaDevice);

        // When name discovery fails, the device is neither connected nor added to knownDevices.
        if (!await deviceNameDiscoverer.DiscoverAsync(iglaDevice, cancellationToken).FreeContext())
        {
            return new DeviceDispatcherDiscover<IglaDevice>(iglaDevice, DeviceDispatcherDiscoverStatus.Discarded);
        }

        // Recorded as known before connecting, so a device that then fails to connect is still
        // reused the next time it is found.
        using (this.gate.ScopedLock())
        {
            if (this.knownDevices.Exists(dev => ReferenceEquals(dev.LowLevelDevice, iglaDevice.LowLevelDevice)) is false)
            {
                this.knownDevices.Add(iglaDevice);
            }
        }

        // Connection failure gives Zombied, which DiscoverReentrantAsync retries.
        if (!await iglaDevice.LowLevelDevice.ReconnectAsync(cancellationToken: cancellationToken))
        {
            this.logger?.ZeroLogInformation("Unable to connect to device");

            this.logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE");

            iglaDevice.UpdateDeviceStatus(DeviceStatusDesc.ConnectionFailure);

            // mark this devices as zombie
            return new DeviceDispatcherDiscover<IglaDevice>(iglaDevice, DeviceDispatcherDiscoverStatus.Zombied);
        }

        // The discoverer is chosen by the device type read after name discovery.
        Result<DeviceDispatcherDiscover<IglaDevice>> r = await this.deviceDiscovererProvider.QueryFromDeviceType(iglaDevice.NRFDeviceType.DeviceType).DiscoverDeviceAsync(iglaDevice, flags, cancellationToken).FreeContext();

        // Cancellation gives Discarded, which is not retried. Any other failure below gives
        // Zombied, which is retried.
        if (r.ErrorIs<OperationCanceledException>())
        {
            return new DeviceDispatcherDiscover<IglaDevice>(iglaDevice, DeviceDispatcherDiscoverStatus.Discarded);
        }

        // in case of that the underlying device does not meet the signature we consider this device as zombified
        if (!r)
        {
            return new DeviceDispatcherDiscover<IglaDevice>(iglaDevice, DeviceDispatcherDiscoverStatus.Zombied);
        }

        // Capabilities are built only after the type-specific discovery succeeded.
        this.BuildDeviceCapabilities(iglaDevice);

        return new DeviceDispatcherDiscover<IglaDevice>(iglaDevice, DeviceDispatcherDiscoverStatus.Accepted);
    }

    #endregion
}
