/*
 * Bridges low-level scanning drivers and device discovery. StartScanningOnAsync pushes the chosen
 * interface's device manager into a subject, and two switched Rx pipelines follow only the newest
 * manager: one discovers the devices it reports, the other publishes its interface and status
 * through the mediator. Each found device goes through RunDiscoverDeviceAsync, which one semaphore
 * permit serialises: name discovery, reconnection, type-specific discovery with retries on zombied
 * results, then capability masks. Shared state is three device collections plus a replaceable
 * cancellation source. StopScanningCurrent stops the driver, cancels and awaits in-flight work,
 * then optionally disposes and clears the caches.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

using System.Net.NetworkInformation;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.Common.Collections;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Threading;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using Author.GlobalConf;
using DiscoveryRoutines;
using IglaLib;
using Microsoft.Extensions.Logging;
using Exception = System.Exception;

/// <summary>
///     Offers an abstraction layer between device building framework
///     and device discovery process and manages the low level device
///     discovery
/// </summary>
internal sealed class IglaDiscoveryManager : IDisposable
{
    // internal abstraction, current device maps to BLE/WIFI driver that manages the low level part obtaining the device
    // from the coonetcivity layers
    private readonly IDeviceManagerProvider deviceManagerProvider;

    /// <summary>
    /// Built in the constructor from the logger and environment service; it picks the name
    /// discoverer for a device at the start of each discovery attempt.
    /// </summary>
    private readonly IDeviceNameDiscovererProvider deviceNameDiscovererProvider;

    /// <summary>
    /// Built in the constructor; it resolves the type-specific discoverer from the device type
    /// after the device has been reconnected.
    /// </summary>
    private readonly IDeviceDiscovererProvider deviceDiscovererProvider;

    private readonly ILogger<IglaDiscoveryManager> logger;

    /// <summary>
    /// Has a single permit, so only one device discovery runs at a time, whether scanning triggered
    /// it or RunDiscoverDeviceAsync was called from outside.
    /// </summary>
    private readonly SemaphoreSlim discoverySemaphore = new(1, 1);

    /// <summary>
    /// Every manager pushed here becomes the source of both pipelines built in the constructor;
    /// because of Switch, only the latest manager's streams stay subscribed.
    /// </summary>
    private readonly Subject<ILowLevelDeviceManager> deviceManagerObservable = new();

    // storage for queried devices
    private readonly ConcurrentHashSet<IglaDevice> discoveredDevices = new();

    /// <summary>
    /// Holds devices whose discovery is in progress; the DeviceFound handler skips them, and
    /// stopping waits until this set is empty.
    /// </summary>
    private readonly ConcurrentHashSet<IglaDevice> discoveringDevice = new();

    // storage for known devices
    private readonly List<IglaDevice> knownDevices = new();

    //  lock object
    private SpinLock gate = new(true);

    // cancellation Src for tracking current discovery tasks
    private CancellationTokenSource? cancellationTokenSource = new();

    /// <summary>
    /// Drives discovery of devices reported by the current manager; disposing it completes the
    /// switched stream.
    /// </summary>
    private readonly IDisposable lowLevelDeviceSubscription;

    /// <summary>
    /// Publishes the current manager's interface and status; it is disposed together with the
    /// device subscription.
    /// </summary>
    private readonly IDisposable currentStatusSubscription;

    /// <summary>
    /// Holds the PHY_IFACE as an int so Volatile and Interlocked can be used on it; only
    /// CurrentInterface reads or writes it.
    /// </summary>
    private int currentInterface;

    /// <summary>
    ///     Initializes an instance of the device manager
    /// </summary>
    /// <param name="mediator">system mediator</param>
    /// <param name="deviceManagerProvider">driver provider object</param>
    /// <param name="environmentService">environment properites provider object</param>
    /// <param name="loggerFactory">logger factory</param>
    public IglaDiscoveryManager(
        MediatorService mediator,
        IDeviceManagerProvider deviceManagerProvider,
        IEnvironmentService environmentService,
        ILoggerFactory loggerFactory)
    {
        // The mediator is checked here even though it is only captured by the lambdas below and by
        // the discovery provider.
        ArgumentNullException.ThrowIfNull(mediator);

        ArgumentNullException.ThrowIfNull(environmentService);

        ArgumentNullException.ThrowIfNull(loggerFactory);

        // All four dependencies are checked before any pipeline is built, so a null argument
        // throws before any subscription exists.
        this.deviceManagerProvider = deviceManagerProvider ?? throw new ArgumentNullException(nameof(deviceManagerProvider));

        logger = loggerFactory.CreateLogger<IglaDiscoveryManager>();

        // Both discoverer providers are built from the same logger and environment service instead
        // of being passed in.
        deviceNameDiscovererProvider = new DefaultDeviceNameDiscovererProvider(logger, environmentService);

        deviceDiscovererProvider = new DefaultDeviceDiscoveryProvider(mediator, environmentService, logger);

        deviceManagerObservable = new Subject<ILowLevelDeviceManager>();

        // Turns each pushed manager into its DeviceFound stream; Switch then drops the previous
        // manager's stream whenever a new manager arrives.
        lowLevelDeviceSubscription = Observable.Create<IObservable<ILowLevelDevice>>(obs =>
            {
                var subscription = deviceManagerObservable
                    .Select(e => e.DeviceFound)
                    .SubscribeSafe(obs);

                // Disposal completes the outer observer before releasing the subject subscription,
                // so the Switch sees the stream end.
                return Disposable.Create(() =>
                {
                    obs.OnCompleted();
                    subscription.Dispose();
                });
            })
            .Switch()
            .ObserveOn(TaskPoolScheduler.Default)
            .SubscribeAsync(async (device, cct) =>
            {
                // A device is handled only while a token source exists; the linked token is
                // cancelled by either the pipeline's own token or a stop.
                if (cancellationTokenSource is not null)
                {
                    using var linked = CancellationTokenSource.CreateLinkedTokenSource(cct,
                        cancellationTokenSource.Token);

                    // A device already discovered or currently being discovered is ignored, so
                    // repeated advertisements do not start a second discovery for the same
                    // low-level device.
                    if (!linked.IsCancellationRequested
                        // EID #309432035 Fix повторного запуска скана, с очисткой кешей.
                   && discoveredDevices.FirstOrDefault(d => d.LowLevelDevice == device) == null
                   && discoveringDevice.FirstOrDefault(d => d.LowLevelDevice == device) == null)
                    {
                        IglaDevice? iglaDevice;
                        // The known list is searched under the gate so a device seen in an earlier
                        // scan reuses its IglaDevice wrapper; a new wrapper is not added to
                        // knownDevices here, only after its name discovery succeeds.
                        using (gate.ScopedLock())
                        {
                            iglaDevice = knownDevices.FirstOrDefault(dev => dev.LowLevelDevice == device);

                            if (iglaDevice == null)
                            {
                                iglaDevice = IglaDevice.Create(device, loggerFactory);
                            }
                        }

                        // Scan-found devices always get a full reload with disconnect, and
                        // withDiscovery lets scanning resume afterwards if the manager requires
                        // it.
                        await RunDiscoverDeviceAsync(
                            iglaDevice,
                            DeviceReloadFlags.ReloadAllWithDisconnect,
                            withDiscovery: true,
                            updateDeviceStatus: true,
                            linked.Token);
                    }
                }
            });

        // For each manager, its fixed Interface (as a one-value observable) is paired with its
        // Status stream; CombineLatest then emits (interface, status) on every status change.
        currentStatusSubscription = Observable.Create<(IObservable<PHY_IFACE>, IObservable<DeviceManagerStatus>)>(obs =>
            {
                var subscription = deviceManagerObservable
                    .Select(e => (Observable.Return(e.Interface), e.Status))
                    .SubscribeSafe(obs);

                return Disposable.Create(() =>
                {
                    obs.OnCompleted();
                    subscription.Dispose();
                });
            })
            .Select(static e => e.Item1.CombineLatest(e.Item2, static (a, b) => (a, b)))
            .Switch()
            .SubscribeAsync(async (e, ct) =>
            {
                // Each status change becomes a CurrentDeviceManagerStatusChangeNotification;
                // Switch makes sure statuses of a replaced manager are no longer published.
                await mediator.PublishNotificationAsync(
                    new CurrentDeviceManagerStatusChangeNotification(e.a, e.b),
                    ct);
            });
    }

    private PHY_IFACE CurrentInterface
    {
        // The stored int is cast back to the enum; Volatile.Read lets this getter see a value
        // written by another thread through Interlocked.Exchange.
        get => (PHY_IFACE)Volatile.Read(ref currentInterface);
        set => Interlocked.Exchange(ref currentInterface, (int)value);
    }

    /// <summary>
    /// Gets current disposal state
    /// </summary>
    public bool IsDisposed { get; private set; }

    /// <summary>
    ///     Disposes current instance
    /// </summary>
    public void Dispose()
    {
        // A second Dispose returns at once, so the subscriptions and token source are disposed no
        // more than once through this path.
        if (IsDisposed)
        {
            return;
        }

        // The flag is set only after OnDispose, so public methods called during disposal still see
        // the instance as live.
        OnDispose(true);

        IsDisposed = true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IglaDevice? GetDeviceByAddress(PhysicalAddress address)
    {
        // Only devices whose discovery was accepted are searched, in a linear scan; object.Equals
        // also handles a null address, and null is returned when nothing matches.
        return discoveredDevices.FirstOrDefault(e => object.Equals(e.LowLevelDevice.Address, address));
    }

    public async ValueTask<Result> StartScanningOnAsync(PHY_IFACE iface, CancellationToken ct)
    {
        if (IsDisposed)
        {
            // The disposed state is returned as a failed Result, not thrown.
            return new ObjectDisposedException(nameof(IglaDiscoveryManager));
        }

        var deviceManager = deviceManagerProvider.GetDeviceManager(iface);

        // The interface is recorded so that StopScanningCurrent later resolves the same manager
        // from the provider.
        CurrentInterface = iface;

        // The manager is pushed before scanning is signalled, so both pipelines have already
        // switched to its streams when devices start arriving.
        deviceManagerObservable.OnNext(deviceManager);

        return await deviceManager.SignalStartScanningAsync(ct);
    }

    public async ValueTask<Result> StopScanningCurrent(bool cleanupCache)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(IglaDiscoveryManager));
        }

        // The manager is resolved again from the interface last passed to StartScanningOnAsync.
        var deviceManager = deviceManagerProvider.GetDeviceManager(CurrentInterface);

        Result result = await StopScanningOnAsync(deviceManager, CancellationToken.None);

        // If the stop signal fails, the method returns early: in-flight discoveries are not
        // cancelled and no cache is cleared.
        if (!result)
        {
            return result;
        }

        // Cancellation and the bounded wait come before DisposeDevices, so running discoveries can
        // end before the devices they use are disposed.
        await CancelOperationAndAwaitForTerminationAsync();

        // With cleanupCache false, discoveredDevices keeps its entries, so on the next scan the
        // DeviceFound handler skips those devices.
        DisposeDevices(deviceManager, cleanupCache);

        return Result.Ok();
    }

    /// <summary>
    /// Runs discovery procedure for the given device under the discovery lock
    ///  1) run device name discovery with cancellation support
    ///  2) connect to the device with cancellation support
    ///  3) run the device type specific discovery and build the device capabilities
    ///  If the device ends up zombied (unusable), the discovery is retried up to three times.
    ///  If the discovery fails, the device is disconnected and discarded.
    ///  4) resume scanning of the device manager if required
    /// </summary>
    /// <param name="iglaDevice"> device discovered during the current device manager scan process</param>
    /// <param name="flags"> device reload flags </param>
    /// <param name="withDiscovery"> indicates if the current device manager is in scanning state and should be resumed at the end of the discovery process </param>
    /// <param name="updateDeviceStatus"> indicates if the device status should be updated </param>
    /// <param name="cancellationToken"> a cancellation token </param>
    /// <returns></returns>
    public async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> RunDiscoverDeviceAsync(
        IglaDevice iglaDevice,
        DeviceReloadFlags flags,
        bool withDiscovery = false,
        bool updateDeviceStatus = false,
        CancellationToken cancellationToken = default)
    {
        if (IsDisposed)
        {
            return Result.ObjectDisposed<DeviceDispatcherDiscover<IglaDevice>>(nameof(IglaDiscoveryManager));
        }

        if (iglaDevice is null)
        {
            return Result.ArgumentNull<DeviceDispatcherDiscover<IglaDevice>>(nameof(iglaDevice));
        }

        bool locked = false;

        try
        {
            // Waiting for the permit is turned into a Result; a cancelled wait returns an error
            // and never holds the permit.
            var waitResult = await TaskEx.ToResult(discoverySemaphore.WaitAsync(cancellationToken), true);

            if (!waitResult)
            {
                return Result.Error<DeviceDispatcherDiscover<IglaDevice>>(waitResult.Exception);
            }

            // The flag records that the permit is held, so finally releases it only when it was
            // acquired.
            locked = true;

            return await DiscoverAsync(
                iglaDevice,
                flags,
                withDiscovery,
                updateDeviceStatus,
                cancellationToken);
        }
        finally
        {
            if (locked)
            {
                // The release is wrapped in Result.Try, so a failing release does not replace the
                // discovery result coming back from the try block.
                Result.Try(discoverySemaphore.Release);
            }
        }
	}

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void OnDispose(bool isDisposing)
    {
        // Both pipelines are torn down first, so no new discovery or status notification starts
        // from a manager after disposal.
        lowLevelDeviceSubscription.Dispose();

        currentStatusSubscription.Dispose();

        cancellationTokenSource?.Dispose();
    }

    private async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverAsync(
        IglaDevice iglaDevice,
        DeviceReloadFlags flags,
        bool withScanning,
        bool updateDeviceStatus,
        CancellationToken cancellationToken)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(IglaDiscoveryManager));
        }

        bool wasPreviouslyAddedToCache = false;

        var lastConnectionStatus = false;

        // The value returned by Add decides later whether this call removes the device from
        // discoveringDevice.
        wasPreviouslyAddedToCache = discoveringDevice.Add(iglaDevice);

        // The retry count starts at default (0); DiscoverReentrantAsync increases it on each
        // zombied attempt.
        Result<DeviceDispatcherDiscover<IglaDevice>> discoveryResult = await DiscoverReentrantAsync(
            iglaDevice,
            flags,
            default,
            updateDeviceStatus,
            cancellationToken)
            .ConfigureAwait(false);

        DeviceDispatcherDiscover<IglaDevice> dispatcherDiscover;

        // A failed Result (not a Zombied or Discarded status) makes this method disconnect the
        // device and report it as Discarded; the connection state is read before the disconnect so
        // scanning can still resume.
        if (!discoveryResult)
        {
            bool hasDeviceConnection = iglaDevice.Connected;

            await iglaDevice.LowLevelDevice.DisconnectAsync();

            // lastConnectionStatus is true if the device was connected at the end of discovery, or
            // just before the forced disconnect.
            lastConnectionStatus |= hasDeviceConnection;

            dispatcherDiscover = new DeviceDispatcherDiscover<IglaDevice>(
                iglaDevice,
                DeviceDispatcherDiscoverStatus.Discarded);
        }
        else
        {
            dispatcherDiscover = discoveryResult.Value;

            lastConnectionStatus |= iglaDevice.Connected;
        }

        // The device leaves the in-progress set before it is added to discoveredDevices, so a stop
        // waiting on discoveringDevice does not wait on finished work.
        if (wasPreviouslyAddedToCache)
        {
            discoveringDevice.TryRemove(iglaDevice);
        }

        // Only accepted devices go to discoveredDevices; zombied and discarded ones stay out, so
        // the scan pipeline may pick them up again.
        if (dispatcherDiscover.Status is DeviceDispatcherDiscoverStatus.Accepted)
        {
            discoveredDevices.Add(iglaDevice);
        }

        // resume scanning if stopped
        if (withScanning
         && cancellationToken.IsCancellationRequested is false)
        {
            var deviceManager = iglaDevice.LowLevelDevice.Manager;

            // Scanning is restarted only when the manager is still scanning, asks for scanning to
            // continue after a connect, and this device had a connection.
            if (deviceManager.IsInScanning
             && deviceManager.RequireScanningContinueAfterConnect
             && lastConnectionStatus)
            {
                await deviceManager.SignalStartScanningAsync(cancellationToken);
            }
        }

        return dispatcherDiscover;
    }

    private async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverReentrantAsync(
        IglaDevice iglaDevice,
        DeviceReloadFlags flags,
        int retryCount,
        bool updateDeviceStatus,
        CancellationToken cancellationToken)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(IglaDiscoveryManager));
        }

        Result<DeviceDispatcherDiscover<IglaDevice>> discoveryResult = await DiscoverDeviceImplementationTask(
            iglaDevice,
            flags,
            updateDeviceStatus,
            cancellationToken);

        if (!discoveryResult)
        {
            return Result.Error<DeviceDispatcherDiscover<IglaDevice>>(discoveryResult.Exception);
        }

        var dispatcherDiscover = discoveryResult.Value;

        // An accepted result ends the chain at once; a discarded result is returned without retry.
        if (dispatcherDiscover.Status is DeviceDispatcherDiscoverStatus.Accepted)
        {
            return dispatcherDiscover;
        }
        else if (dispatcherDiscover.Status is DeviceDispatcherDiscoverStatus.Zombied)
        {
            // Retries run while retryCount is below 3: attempts run with counts 0, 1, 2 and 3, so
            // a device that is zombied every time gets four attempts, and the fourth Zombied
            // result is returned.
            if (retryCount < 3)
            {
                ++retryCount;
                discoveryResult = await DiscoverReentrantAsync(
                    iglaDevice,
                    flags,
                    retryCount,
                    updateDeviceStatus,
                    cancellationToken)
                    .ConfigureAwait(false);

                if (!discoveryResult)
                {
                    return Result.Error<DeviceDispatcherDiscover<IglaDevice>>(discoveryResult.Exception);
                }

                dispatcherDiscover = discoveryResult.Value;
            }
        }

        return dispatcherDiscover;
    }

    private async ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverDeviceImplementationTask(
        IglaDevice iglaDevice,
        DeviceReloadFlags flags,
        bool updateDeviceStatus,
        CancellationToken cancellationToken)
    {
        DeviceDispatcherDiscover<IglaDevice> discoveryResult;

        // A cancelled token gives Discarded, not Zombied, so cancellation never triggers the retry
        // loop in DiscoverReentrantAsync.
        if (cancellationToken.IsCancellationRequested)
        {
            discoveryResult = new DeviceDispatcherDiscover<IglaDevice>(
                iglaDevice,
                DeviceDispatcherDiscoverStatus.Discarded);

            return discoveryResult;
        }

        Result taskResult = await deviceNameDiscovererProvider
            .QueryFromDevice(iglaDevice)
            .DiscoverAsync(iglaDevice, cancellationToken)
            .FreeContext();

        // If name discovery fails, the device is discarded before it enters knownDevices and
        // before any connection attempt.
        if (!taskResult)
        {
            discoveryResult = new DeviceDispatcherDiscover<IglaDevice>(
                iglaDevice,
                DeviceDispatcherDiscoverStatus.Discarded);

            return discoveryResult;
        }

        using (gate.ScopedLock())
        {
            // Known devices are matched by LowLevelDevice reference, so retries and later scans do
            // not add a second entry for the same device.
            if (!knownDevices.Exists(dev => dev.LowLevelDevice == iglaDevice.LowLevelDevice))
            {
                knownDevices.Add(iglaDevice);
            }
        }

        // try to connect a device to catch device state from the advertisement
        taskResult = await iglaDevice.LowLevelDevice.ReconnectAsync(false, cancellationToken);

        // A failed reconnect marks the device with ConnectionFailure and returns Zombied, which
        // DiscoverReentrantAsync retries.
        if (!taskResult)
        {
            logger?.ZeroLogInformation("Unable to connect to device");

            // map the device -> zombie state
            logger?.ZeroLogInformation("END DISCOVERY TASK FOR DEVICE");

            iglaDevice.UpdateDeviceStatus(DeviceStatusDesc.ConnectionFailure);

            discoveryResult = new DeviceDispatcherDiscover<IglaDevice>(
                iglaDevice,
                DeviceDispatcherDiscoverStatus.Zombied);

            return discoveryResult;
        }

        var discoverer = deviceDiscovererProvider.QueryFromDeviceType(iglaDevice.NRFDeviceType.DeviceType);

        // discovers the device and builds a proper device type
        Result<DeviceDispatcherDiscover<IglaDevice>> deviceDiscoveryResult = await discoverer
            .DiscoverDeviceAsync(iglaDevice, flags, cancellationToken)
            .FreeContext();

        // A cancelled type-specific discovery is Discarded so it is not retried; any other failure
        // below is Zombied and is retried.
        if (deviceDiscoveryResult.ErrorIs<OperationCanceledException>())
        {
            discoveryResult = new DeviceDispatcherDiscover<IglaDevice>(
                iglaDevice,
                DeviceDispatcherDiscoverStatus.Discarded);

            return discoveryResult;
        }

        if (!deviceDiscoveryResult)
        {
            discoveryResult = new DeviceDispatcherDiscover<IglaDevice>(
                iglaDevice,
                DeviceDispatcherDiscoverStatus.Zombied);

            return discoveryResult;
        }

        // Capabilities are computed only after type-specific discovery succeeded, when the
        // device's version and bootloader properties are read.
        BuildDeviceCapabilities(iglaDevice);

        discoveryResult = new DeviceDispatcherDiscover<IglaDevice>(
            iglaDevice,
            DeviceDispatcherDiscoverStatus.Accepted);

        return discoveryResult;
	}

    private void BuildDeviceCapabilities(IglaDevice device)
    {
        // The device type, bootloader mode and both firmware versions are read once; each feature
        // check below takes some subset of them.
        var dt = device.NRFDeviceType;

        var bootloaderMode = device.BootloaderModeProperty.Value;

        var nrfVersion = device.NRFVersionProperty.Value;

        var stmVersion = device.STMVersionProperty.Value;

        var capabilitiesMask = DeviceCaps.NoCaps;

        var advancedOptionsCapabilitiesMask = DeviceAdvancedOptionsCaps.NoCaps;

        // The advanced check is done first because it both sets the AdvancedOptions core bit and
        // gates every advanced-option check below.
        bool advancedFeaturesSupported = dt.IsAdvancedOptionsFeatureSupported(bootloaderMode, stmVersion, nrfVersion);

        if (dt.IsSettingsFeatureSupported(bootloaderMode, stmVersion, nrfVersion))
        {
            logger?.ZeroLogDebug("Caps: supports settings management");
            capabilitiesMask |= DeviceCaps.Settings;
        }

        if (dt.IsKeyCalculationFeatureSupported(bootloaderMode))
        {
            logger?.ZeroLogDebug("Caps: autostart options");
            capabilitiesMask |= DeviceCaps.KeyCalculation;

            // The key-learning bit can be set only when key calculation itself is supported,
            // because the check is nested.
            if (dt.IsKeyCalculationLearningModeFeatureSupported(bootloaderMode))
            {
                logger?.ZeroLogDebug("Caps: autostart key learning mode support");
                capabilitiesMask |= DeviceCaps.KeyCalculationLearningMode;
            }
        }

        // When advanced options are not supported, none of the checks below run and
        // AdvancedCapabilities stays NoCaps; for example, a device that only supports settings
        // ends with CoreCapabilities = Settings and AdvancedCapabilities = NoCaps.
        if (advancedFeaturesSupported)
        {
            logger?.ZeroLogDebug("Caps: supports advanced settings management");
            capabilitiesMask |= DeviceCaps.AdvancedOptions;

            if (dt.IsSettingsResetSupported(
                bootloaderMode,
                stmVersion,
                nrfVersion))
            {
                logger?.ZeroLogDebug("Caps: supports settings reset");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.ResetUserSettings;
            }

            if (dt.IsKeyFobsPairingFeatureSupported())
            {
                logger?.ZeroLogDebug("Caps: supports key fobs pairing");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.KeyFobsPairing;
            }

            if (dt.IsServiceModeFeatureSupported())
            {
                logger?.ZeroLogDebug("Caps: supports service mode");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.ServiceMode;
            }

            if (dt.IsRunResetAllSettingsFeatureSupported(stmVersion))
            {
                logger?.ZeroLogDebug("Caps: supports reset to default");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.ResetAllSettings;
            }

            if (dt.IsLearningModeFeatureSupported())
            {
                logger?.ZeroLogDebug("Caps: supports ignore button learning");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.LearningMode;
            }

            if (dt.IsPanicButtonFeatureSupported())
            {
                logger?.ZeroLogDebug("Caps: supports panic button learning");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.PanicButton;
            }

            if (dt.IsPhonesPairingFeatureSupported(nrfVersion))
            {
                logger?.ZeroLogDebug("Caps: supports phones pairing");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.PhonesPairing;
            }

            if (dt.IsUserWarningButtonFeatureSupported(stmVersion))
            {
                logger?.ZeroLogDebug("Caps: supports user warning button learning");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.UserWarningButton;
            }

            if (dt.IsModernPairingFeatureSupported(nrfVersion))
            {
                logger?.ZeroLogDebug("Caps: supports key fobs and phones separate mode");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.ModernPairinig;
            }

            if (dt.IsDFUModeSupported(
                nrfVersion))
            {
                logger?.ZeroLogDebug("Caps: supports switch to DFU mode");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.DFUMode;
            }

            if (dt.IsSirenPairingSupported(nrfVersion, stmVersion))
            {
                logger?.ZeroLogDebug("Caps: supports SIREN BLE pairing");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.SirenPairing;
            }

            if (dt.IsTorBtPairingSupported(nrfVersion, stmVersion))
            {
                logger?.ZeroLogDebug("Caps: supports TOR BLE pairing");
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.TorBtPairing;
            }
            if (dt.IsAlternativeServiceButtonSupported(nrfVersion, stmVersion))
            {
                advancedOptionsCapabilitiesMask |= DeviceAdvancedOptionsCaps.UserAlternativeServiceButton;
            }
        }

        // Both masks are assigned outright, so a rediscovery replaces the earlier capabilities and
        // does not merge with them.
        device.CoreCapabilities = capabilitiesMask;

        device.AdvancedCapabilities = advancedOptionsCapabilitiesMask;
    }

    internal static async Task<Result> StopScanningOnAsync(ILowLevelDeviceManager deviceManager, CancellationToken ct)
    {
        // The linked source adds a 1500 ms timeout to the caller's token, so an unresponsive
        // driver cannot block the stop for longer than that.
        CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct);

        try
        {
            cts.CancelAfter(1500);

            Result result = await deviceManager.SignalStopScanningAsync(cts.Token);

            if (!result)
            {
                // The driver's exception is kept as the inner exception of the returned
                // InvalidOperationException.
                return new InvalidOperationException("Failed to send stop scanning signal to device manager", result.Exception);
            }

            return Result.Ok();
        }
        finally
        {
            cts?.Dispose();
        }
    }

    private async ValueTask CancelOperationAndAwaitForTerminationAsync()
    {
        if (cancellationTokenSource is not null)
        {
            // A fresh source is swapped in atomically before the old one is cancelled, so devices
            // reported after this point are linked to the new token while earlier work is
            // cancelled.
            var oldCancellationTokenSource = Interlocked.Exchange(
                ref cancellationTokenSource,
                new());

            await oldCancellationTokenSource.CancelAsync();

            oldCancellationTokenSource.Dispose();
        }

        if (!discoveringDevice.IsEmpty)
        {
            // This blocks the calling thread for at most five seconds; if discoveries have not
            // ended by then, the method returns anyway.
            SpinWait.SpinUntil(() => discoveringDevice.IsEmpty, TimeSpan.FromSeconds(5));
        }
    }

    private void DisposeDevices(
        ILowLevelDeviceManager deviceManager,
        bool cleanupCache)
    {
        // Nothing is disposed or cleared when cleanupCache is false; known wrappers are kept and
        // are reused by later scans.
        if (cleanupCache)
        {
            // Known devices are disposed and cleared under the gate, the same lock the scan
            // pipeline and discovery use for lookups and adds.
            using (gate.ScopedLock())
            {
                for (int i = 0, count = knownDevices.Count; i < count; i++)
                {
                    knownDevices[i].Dispose();
                }

                knownDevices.Clear();
            }

            foreach (var device in discoveredDevices)
            {
                device.Dispose();
            }

            // The driver cache is cleared last, after every wrapper around its devices has been
            // disposed.
            discoveredDevices.Clear();

            deviceManager.CleanDeviceCache();
        }
    }
}
