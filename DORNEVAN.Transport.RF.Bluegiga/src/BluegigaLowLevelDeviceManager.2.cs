/*
 * Discovers BLE devices through a Bluegiga dongle connection. It sets scan parameters, starts and
 * stops the dongle's discovery procedure, and turns GAP scan response events into ILowLevelDevice
 * instances that it publishes on DeviceFound. Each command method follows one pattern: attach a
 * handler to a BGLib event, send a prebuilt command through ModuleConnection, await a
 * TaskCompletionSource that the handler completes, and detach the handler in finally.
 * SignalStartScanningAsync sends scan parameters before beginning discovery. The
 * ScanningModeEnabled flag is set and cleared by the dongle's responses and decides whether
 * Begin/End send anything and whether one-shot lookups stop the scan afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Author.GlobalConf;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Threading;
using DORNEVAN.Transport.Extensions;
using DORNEVAN.Transport.RF;
using Bluegiga;
using Bluegiga.BLE.Responses.GAP;
using Microsoft.Extensions.Logging;
using JALTENIX.Peripheral;
using JALTENIX.Peripheral.BLE;
using JALTENIX.Peripheral.HighLevel.RF.Bluegiga;
using Bluegiga.BLE.Events.GAP;
using GlobalConfLib.Core;
using DiscoverEventHandler = GlobalConfLib.Core.DiscoverEventHandler;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// The manager owns ModuleConnection: disposing the manager also disposes the connection.
/// </summary>
internal sealed class BluegigaLowLevelDeviceManager
    : ILowLevelDeviceManager, IDisposable, IBleDeviceByAddress
{
    private readonly BluegigaModuleManager moduleManager;
    /// <summary>
    /// Keyed by GetHashCode of the device's PhysicalAddress, not by the address itself.
    /// OnGAPScanResponse fills it, and CleanDeviceCache is the only thing that empties it.
    /// </summary>
    private readonly ConcurrentDictionary<int, BluegigaDeviceInfo> deviceInfoDictionary = new();
    private readonly CompositeDisposable disposables = new();
    private readonly Subject<ILowLevelDevice> deviceFoundSubject = new();
    private readonly ILoggerFactory loggerFactory;
    private readonly ILogger<BluegigaLowLevelDeviceManager> logger;

    /// <summary>
    /// The flags are ints so Interlocked can update them; 0 means false and 1 means true.
    /// currentDiscoveryMode holds the enum value cast to int.
    /// </summary>
    private int currentDiscoveryMode;
    private int isInitialized;
    private int isInScanning;
    private int scanningModeEnabled;
    private int isDisposed;

    public IObservable<DiscoveryModeStatus> DiscoveryMode { get; }
    public IObservable<bool> Initialized { get; }
    public IObservable<ILowLevelDevice> DeviceFound => this.deviceFoundSubject;
    public IObservable<DeviceManagerStatus> Status { get; }
    public DeviceManagerStatus CurrentStatus { get; private set; }

    public PHY_IFACE Interface => PHY_IFACE.IFACE_USB_DONGLE_BGM113;
    public bool RequireScanningContinueAfterConnect => true;
    public bool HasInternalDeviceCache => true;

    public DiscoveryModeStatus CurrentDiscoveryMode
    {
        // Reinterprets the stored int as the enum in place, without a conversion call.
        get { return Unsafe.As<int, DiscoveryModeStatus>(ref this.currentDiscoveryMode); }
        private set
        {
            // The compare-exchange loop retries until no other thread changed the field between
            // the read and the write. The net effect is an atomic store of the new value.
            while (true)
            {
                int snapshot = this.currentDiscoveryMode;

                if (Interlocked.CompareExchange(ref this.currentDiscoveryMode, (int)value, snapshot) == snapshot)
                    break;
            }
        }
    }

    public bool IsInitialized
    {
        get => this.isInitialized != 0;
        private set
        {
            while (true)
            {
                int snapshot = this.isInitialized;

                if (Interlocked.CompareExchange(ref this.isInitialized, value ? 1 : 0, snapshot) == snapshot)
                    break;
            }
        }
    }

    public bool IsInScanning
    {
        get => this.isInScanning != 0;
        private set
        {
            while (true)
            {
                int snapshot = this.isInScanning;

                if (Interlocked.CompareExchange(ref this.isInScanning, value ? 1 : 0, snapshot) == snapshot)
                    break;
            }
        }
    }

    public bool IsDisposed
    {
        get => this.isDisposed != 0;
        private set
        {
            while (true)
            {
                int snapshot = this.isDisposed;

                if (Interlocked.CompareExchange(ref this.isDisposed, value ? 1 : 0, snapshot) == snapshot)
                    break;
            }
        }
    }

    /// <summary>
    /// Kept apart from IsInScanning: this flag follows the dongle's discover and end-procedure
    /// responses, while IsInScanning is set only by the Signal methods after they succeed.
    /// </summary>
    private bool ScanningModeEnabled
    {
        get => this.scanningModeEnabled != 0;
        set
        {
            while (true)
            {
                int snapshot = this.scanningModeEnabled;

                if (Interlocked.CompareExchange(ref this.scanningModeEnabled, value ? 1 : 0, snapshot) == snapshot)
                    break;
            }
        }
    }

    internal BluegigaModuleConnection ModuleConnection { get; }

    public BluegigaLowLevelDeviceManager(BluegigaModuleManager moduleManager, BluegigaModuleConnection moduleConnection, ILoggerFactory loggerFactory)
    {
        ArgumentNullException.ThrowIfNull(loggerFactory);
        this.moduleManager = moduleManager ?? throw new ArgumentNullException(nameof(moduleManager));
        this.ModuleConnection = moduleConnection ?? throw new ArgumentNullException(nameof(moduleConnection));
        this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        this.logger = loggerFactory.CreateLogger<BluegigaLowLevelDeviceManager>();

        // CurrentStatus is updated inside Do, so it changes only while something is subscribed to
        // Status, and once per subscriber for each status value.
        this.Status = moduleConnection.ManagedStatus
            .Do(e => this.CurrentStatus = e);

        // This observable is cold: each subscriber gets its own pair of subscriptions to
        // DiscoveryStart and DiscoveryEnd. Only events with result 0 emit, and they are delivered
        // on the task pool. Unsubscribing sends OnCompleted to that observer before the inner
        // subscriptions are released.
        this.DiscoveryMode =
            Observable.Create<DiscoveryModeStatus>(obs =>
            {
                IDisposable? discoveryStartSubscription = moduleConnection.DiscoveryStart
                    .Where(e => e.result == 0)
                    .ObserveOn(TaskPoolScheduler.Default)
                    .Subscribe(_ => obs.OnNext(DiscoveryModeStatus.Active));

                IDisposable? discoveryEndSubscription = moduleConnection.DiscoveryEnd
                    .Where(e => e.result == 0)
                    .ObserveOn(TaskPoolScheduler.Default)
                    .Subscribe(_ => obs.OnNext(DiscoveryModeStatus.Deactivated));

                return Disposable.Create(() =>
                {
                    obs.OnCompleted();

                    discoveryStartSubscription.Dispose();
                    discoveryEndSubscription.Dispose();
                });
            });

        // IsInitialized mirrors IsOpened through a subscription kept in disposables, so the
        // mirroring stops on Dispose.
        this.Initialized = moduleConnection.IsOpened;
        this.Initialized
            .Subscribe(e => this.IsInitialized = e)
            .DisposeWith(this.disposables);
    }

    /// <summary>
    /// Starts a scan for all devices and returns a device built from the first scan response whose
    /// complete local name, decoded as ASCII, satisfies the predicate. There is no timeout: only
    /// the token ends the wait when nothing matches.
    /// </summary>
    public async ValueTask<Result<ILowLevelDevice>> GetDeviceByNameAsync(Predicate<string> name, CancellationToken cancellationToken)
    {
        BGLib bglib = this.ModuleConnection.NativeBGLib;
        byte[] scanForAllDevices = DeviceCommands.Prebuilt.ScanForAllDevicesCommand;

        // RunContinuationsAsynchronously keeps the awaiting code from running inline on the thread
        // that raises the BGLib event when the handler completes the task.
        var taskCompletionSource = new TaskCompletionSource<ScanResponseEventArgs>(
            TaskCreationOptions.RunContinuationsAsynchronously);

        void ScanResponseEventHandlerLocal(object sender, ScanResponseEventArgs e)
        {
            if (AdvertisingDataParser.TryFind(e.data, AdvertisingDataType.CompleteLocalName, out AdvertisingData valueOrNone))
            {
                if (name(valueOrNone.ToAsciiString()))
                {
                    // Further matching responses can arrive before the handler is detached.
                    // TrySetResult keeps the first one and ignores the rest without throwing.
                    taskCompletionSource.TrySetResult(e);
                }
            }
        }

        try
        {
            // The handler is attached before the scan command is sent, so responses that arrive
            // right after the send are not missed.
            bglib.BLEEventGAPScanResponse += ScanResponseEventHandlerLocal;

            {
                Result sendResult = await this.ModuleConnection.SendCommandAsync(scanForAllDevices, cancellationToken)
                    .ConfigureAwait(false);

                if (!sendResult)
                    return new InvalidOperationException(
                        $"Unable send command to find specified device (by advertising name)", sendResult.Exception);
            }

            // WaitAsync applies the token to the wait, and the outcome comes back as a Result. On
            // failure, the Result's exception is wrapped in the message below.
            Result<ScanResponseEventArgs> eventArgsResult = await taskCompletionSource.Task
                .WaitAsync(cancellationToken)
                .ToResult(true)
                .ConfigureAwait(false);

            if (!eventArgsResult)
                return new InvalidOperationException(
                    $"Failed to find specified device (by advertising name)", eventArgsResult.Exception);

            ScanResponseEventArgs? eventArgs = eventArgsResult.Value;
            var info = new BluegigaDeviceInfo();
            // The returned device carries the matched response's parsed advertising data, raw
            // sender bytes, address type and RSSI.
            var advertising = AdvertisingDataParser.Parse(eventArgs.data);
            var advertisingName = advertising.GetAdvertisingName();
            info.AdvertisingName = advertisingName.Value;
            var deviceLogger = this.loggerFactory.CreateLogger<BluegigaLowLevelDevice>();
            return new BluegigaLowLevelDevice(this, new PhysicalAddress(eventArgs.sender),
                eventArgs.address_type, advertising, eventArgs.rssi, deviceLogger);
        }
        finally
        {
            // Detaches the handler and then, unless continuous scanning is enabled, ends the scan
            // started above, as the lookup by address does.
            bglib.BLEEventGAPScanResponse -= ScanResponseEventHandlerLocal;
            // When ScanningModeEnabled is true, a discovery started by BeginScanningAsync is
            // running and still feeding DeviceFound, so this lookup leaves it on.
            if (!this.ScanningModeEnabled)
                _ = await this.ModuleConnection.SendCommandAsync(DeviceCommands.Prebuilt.DeactivateScanning, CancellationToken.None)
                    .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Works like the lookup by name, but matches on the parsed sender address. A response also
    /// needs a CompleteLocalName entry, so a device whose packets carry no complete name is never
    /// returned, even when its address matches.
    /// </summary>
    public async ValueTask<Result<ILowLevelDevice>> GetDeviceByAddressAsync(Predicate<RFDeviceAddress> address, CancellationToken cancellationToken)
    {
        BGLib bglib = this.ModuleConnection.NativeBGLib;
        byte[] scanForAllDevices = DeviceCommands.Prebuilt.ScanForAllDevicesCommand;
        byte[] cancelScan = DeviceCommands.Prebuilt.DeactivateScanning;

        var taskCompletionSource = new TaskCompletionSource<ScanResponseEventArgs>(
            TaskCreationOptions.RunContinuationsAsynchronously);

        void ScanResponseEventHandlerLocal(object sender, ScanResponseEventArgs e)
        {
            var actualAddress = RFDeviceAddress.Parse(e.sender, null);
            // The address predicate runs first, and the advertising data is searched only for
            // responses whose address matches.
            if (address(actualAddress) && AdvertisingDataParser.TryFind(e.data, AdvertisingDataType.CompleteLocalName, out AdvertisingData _))
            {
                taskCompletionSource.TrySetResult(e);
            }
        }

        try
        {
            bglib.BLEEventGAPScanResponse += ScanResponseEventHandlerLocal;

            {
                Result sendResult = await this.ModuleConnection.SendCommandAsync(scanForAllDevices, cancellationToken)
                    .ConfigureAwait(false);

                if (!sendResult)
                    return new InvalidOperationException("Unable send command to find specified device (by MAC address)", sendResult.Exception);
            }

            Result<ScanResponseEventArgs> eventArgsResult = await taskCompletionSource.Task
                .WaitAsync(cancellationToken)
                .ToResult(true)
                .ConfigureAwait(false);

            if (!eventArgsResult)
                return new InvalidOperationException($"Failed to find specified device (by advertising name)", eventArgsResult.Exception);

            ScanResponseEventArgs? eventArgs = eventArgsResult.Value;

            var info = new BluegigaDeviceInfo();
            var advertising = AdvertisingDataParser.Parse(eventArgs.data);
            var advertisingName = advertising.GetAdvertisingName();
            info.AdvertisingName = advertisingName.Value;
            var deviceLogger = this.loggerFactory.CreateLogger<BluegigaLowLevelDevice>();
            return new BluegigaLowLevelDevice(this, new PhysicalAddress(eventArgs.sender),
                eventArgs.address_type, advertising, eventArgs.rssi, deviceLogger);
        }
        finally
        {
            // Detaches the handler and then, unless continuous scanning is enabled, sends the
            // deactivate command, whether a device was found, the send failed or the wait was cancelled.
            bglib.BLEEventGAPScanResponse -= ScanResponseEventHandlerLocal;
            // CancellationToken.None, so the command is sent after a cancellation too; its result is
            // discarded.
            if (!this.ScanningModeEnabled)
                _ = await this.ModuleConnection.SendCommandAsync(cancelScan, CancellationToken.None)
                    .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// A second call returns early. After disposal, the async methods report
    /// ObjectDisposedException as a failed Result instead of throwing.
    /// </summary>
    public void Dispose()
    {
        if (this.IsDisposed)
            return;
        this.OnDisposing(true);
        this.IsDisposed = true;
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Steps run in a fixed order: disposal check, early cancellation check, waiting for the module
    /// connection, scan parameters, then discovery. The first failure is returned as a Result, and
    /// IsInScanning and CurrentDiscoveryMode change only after every step succeeds.
    /// </summary>
    public async Task<Result> SignalStartScanningAsync(CancellationToken cancellationToken)
    {
        if (this.IsDisposed)
            return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));

        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException("Start scanning signal has been cancelled", cancellationToken);

        // A failure from the connection wait is returned unchanged, without wrapping.
        Result r = await this.moduleManager.WaitForConnectionReady(cancellationToken);
        if (!r)
            return r;

        this.logger?.ZeroLogDebug("Signalling start device discovery");
        // Scan parameters are sent even when discovery is already enabled; in that case
        // BeginScanningAsync then returns Ok without sending anything.
        Result scanParametersResult = await SetScanParametersAsync(cancellationToken)
            .ConfigureAwait(false);

        if (!scanParametersResult)
            return new InvalidOperationException("Failed to start scanning", scanParametersResult.Exception);

        Result scanningResult = await BeginScanningAsync(cancellationToken)
            .ConfigureAwait(false);

        if (!scanningResult)
            return new InvalidOperationException("Failed to start scanning", scanningResult.Exception);
        this.IsInScanning = true;
        // Only this property changes here; the DiscoveryMode observable is fed separately by the
        // connection's own discovery events.
        this.CurrentDiscoveryMode = DiscoveryModeStatus.Active;
        return Result.Ok();
    }

    /// <summary>
    /// Mirrors SignalStartScanningAsync, with a single end-procedure step in place of the parameter
    /// and discovery steps.
    /// </summary>
    public async Task<Result> SignalStopScanningAsync(CancellationToken cancellationToken)
    {
        if (this.IsDisposed)
            return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));

        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        Result r = await this.moduleManager.WaitForConnectionReady(cancellationToken);
        if (!r)
            return r;

        this.logger?.ZeroLogDebug("Signalling stop device discovery");
        Result endScanningResult = await EndScanningAsync(cancellationToken)
            .ConfigureAwait(false);

        if (!endScanningResult)
            return new InvalidOperationException("Failed to stop scanning", endScanningResult.Exception);
        this.IsInScanning = false;
        this.CurrentDiscoveryMode = DiscoveryModeStatus.Deactivated;
        return Result.Ok();
    }

    /// <summary>
    /// After clearing, OnGAPScanResponse treats every address as new, so devices seen earlier are
    /// announced again on their next advertising packet.
    /// </summary>
    public void CleanDeviceCache()
    {
        this.deviceInfoDictionary.Clear();
    }

    /// <summary>
    /// Sends the scan parameter command and completes once the dongle answers it. A nonzero result
    /// code becomes a failed Result carrying that code's text.
    /// </summary>
    internal async Task<Result> SetScanParametersAsync(CancellationToken ct)
    {
        if (this.IsDisposed)
            return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));

        var taskCompletionSource = new TaskCompletionSource(
            TaskCreationOptions.RunContinuationsAsynchronously);

        BGLib bglib = this.ModuleConnection.NativeBGLib;

        byte[] command = DeviceCommands.PrepareSetScanParametersCommand(
            200, 200,
            true);

        void SetScanParameterHandler(object sender, SetScanParametersEventArgs e)
        {
            if (e.result == 0)
                taskCompletionSource.TrySetResult();
            else
                taskCompletionSource.TrySetException(new InvalidOperationException(ErrorCodeConv.ToString(e.result)));
        }

        try
        {
            bglib.BLEResponseGAPSetScanParameters += SetScanParameterHandler;

            {
                Result sendResult = await this.ModuleConnection.SendCommandAsync(command, ct);

                if (!sendResult)
                    return new InvalidOperationException("Unable to set scan parameters to start scanning", sendResult.Exception);
            }

            // Only the send honours ct. The wait for the dongle's response has no token, so it
            // ends only when the handler runs.
            return await taskCompletionSource.Task.ToResult(true);
        }
        finally
        {
            bglib.BLEResponseGAPSetScanParameters -= SetScanParameterHandler;
        }
    }

    /// <summary>
    /// Starts continuous discovery. Once the dongle accepts the discover command, scan responses
    /// flow into OnGAPScanResponse until EndScanningAsync runs.
    /// </summary>
    internal async Task<Result> BeginScanningAsync(CancellationToken ct)
    {
        if (this.IsDisposed)
            return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));

        var taskCompletionSource = new TaskCompletionSource(
            TaskCreationOptions.RunContinuationsAsynchronously);

        BGLib bglib = this.ModuleConnection.NativeBGLib;

        // When discovery is already enabled, nothing is sent. This also keeps OnGAPScanResponse
        // from being attached to the event a second time.
        if (this.ScanningModeEnabled)
        {
            this.logger?.ZeroLogDebug("Begining BLED112 discovery: scanning already enabled");
            return Result.Ok();
        }

        byte[] command = DeviceCommands.Prebuilt.ScanForAllDevicesCommand;

        // The flag is set and OnGAPScanResponse is subscribed only once the dongle answers the
        // discover command with success, so a failed send or an error result leaves both untouched.
        void DiscoverResponseHandler(object sender, DiscoverEventArgs e)
        {
            if (e.result != 0)
            {
                // The flag and the event subscription stay unchanged, so a later
                // BeginScanningAsync call will try again.
                taskCompletionSource.TrySetException(new InvalidOperationException(ErrorCodeConv.ToString(e.result)));
                return;
            }
            taskCompletionSource.TrySetResult();
            this.ScanningModeEnabled = true;
            bglib.BLEEventGAPScanResponse += this.OnGAPScanResponse;
        }

        try
        {
            bglib.BLEResponseGAPDiscover += DiscoverResponseHandler;

            {
                Result sendResult = await this.ModuleConnection.SendCommandAsync(command, ct);

                if (!sendResult)
                    return new InvalidOperationException("Unable to start active scanning for devices", sendResult.Exception);
            }

            // As with the scan parameters, ct covers the send but not the wait for the discover
            // response.
            return await taskCompletionSource.Task.ToResult(true);
        }
        finally
        {
            bglib.BLEResponseGAPDiscover -= DiscoverResponseHandler;
        }
    }

    /// <summary>
    /// Stops continuous discovery. When the flag is not set, it returns Ok without sending
    /// anything, so a scan left running by a lookup is not ended here.
    /// </summary>
    internal async Task<Result> EndScanningAsync(CancellationToken ct)
    {
        if (this.IsDisposed)
            return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));

        if (!this.ScanningModeEnabled)
        {
            this.logger?.ZeroLogDebug("Ending BLED112 discovery: scanning not enabled");
            return Result.Ok();
        }

        var taskCompletionSource = new TaskCompletionSource(
            TaskCreationOptions.RunContinuationsAsynchronously);

        var bglib = this.ModuleConnection.NativeBGLib;
        byte[] command = DeviceCommands.Prebuilt.DeactivateScanning;

        // The response's result is not checked. Any end-procedure response completes the task,
        // clears the flag and detaches OnGAPScanResponse, which undoes what the discover handler
        // did.
        void EndProcedureResponseHandler(object sender, EndProcedureEventArgs e)
        {
            taskCompletionSource.TrySetResult();
            this.ScanningModeEnabled = false;
            bglib.BLEEventGAPScanResponse -= OnGAPScanResponse;
        }

        try
        {
            bglib.BLEResponseGAPEndProcedure += EndProcedureResponseHandler;

            {
                Result sendResult = await this.ModuleConnection.SendCommandAsync(command, ct)
                    .ConfigureAwait(false);

                if (!sendResult)
                    return new InvalidOperationException("Unable to deactivate scanning mode", sendResult.Exception);
            }

            return await taskCompletionSource.Task.ToResult(true);
        }
        finally
        {
            bglib.BLEResponseGAPEndProcedure -= EndProcedureResponseHandler;
        }
    }

    /// <summary>
    /// Releases the IsOpened subscription and then the module connection that the manager owns.
    /// </summary>
    private void OnDisposing(bool disposing)
    {
        this.disposables.Dispose();
        this.ModuleConnection.Dispose();
    }

    /// <summary>
    /// Only packet types 0 and 4 are handled; other packet types are ignored. Example: a device
    /// first sends type 0 without a complete name, so an entry is cached with its data and nothing
    /// is emitted. A later type 4 packet that carries the name is appended to that entry, sets the
    /// name and emits one device with the combined advertising data. After that, type 0 packets
    /// stop at the cache check and type 4 packets stop at the name check.
    /// </summary>
    private void OnGAPScanResponse(object sender, ScanResponseEventArgs e)
    {
        var address = e.sender.ToPhysicalAddress();
        int addressHash = address.GetHashCode();

        this.logger.ZeroLogDebug(
            "Device: address={0}; address_type={1}; rssi={2}; packet={3}",
            address, e.address_type, e.rssi, e.packet_type);

        const byte firstScanResponsePacket = 0;
        const byte secondScanResponsePacket = 4;

        if (e.packet_type == firstScanResponsePacket)
        {
            // Once an address is cached, its later type 0 packets are dropped entirely, including
            // any new RSSI or data.
            if (this.deviceInfoDictionary.TryGetValue(addressHash, out _))
                return;

            this.logger.ZeroLogDebug($"Advertising data for: address={{0}}; hash={{1}}", address, addressHash);

            var info = new BluegigaDeviceInfo
            {
                Address = address
            };

            // The entry is added before parsing, so a nameless device stays cached and its scan
            // response can complete it later.
            this.deviceInfoDictionary.TryAdd(addressHash, info);

            string? advertisingName = null;
            foreach (AdvertisingData item in AdvertisingDataParser.Parse(e.data))
            {
                info.Advertising.Add(item);
                if (item.Type == AdvertisingDataType.CompleteLocalName)
                    advertisingName = item.ToAsciiString();
            }

            // Without a complete local name, nothing is emitted yet; the cached entry has no name,
            // so the type 4 branch below can still finish it.
            if (advertisingName != null)
                info.AdvertisingName = advertisingName;
            else
                return;

            var deviceLogger = this.loggerFactory.CreateLogger<BluegigaLowLevelDevice>();
            // The RSSI comes from this packet only.
            var lowLevelDevice = new BluegigaLowLevelDevice(
                this, address, e.address_type, info.Advertising, e.rssi, deviceLogger);

            // Subject.OnNext calls subscribers synchronously, on the thread that raised the scan
            // response event.
            this.deviceFoundSubject.OnNext(lowLevelDevice);
            return;
        }

        if (e.packet_type == secondScanResponsePacket)
        {
            // A type 4 packet with no cached entry from an earlier type 0 packet is ignored.
            if (!this.deviceInfoDictionary.TryGetValue(addressHash, out BluegigaDeviceInfo? info))
                return;

            // A name means the device was already emitted, so this check prevents a duplicate
            // announcement.
            if (!string.IsNullOrEmpty(info.AdvertisingName))
                return;

            this.logger.ZeroLogDebug($"Scan response data for: address={{0}}; rssi={{1}}",
                address, e.rssi);

            // This packet's entries are appended to those stored from the type 0 packet, so the
            // emitted device sees both.
            List<AdvertisingData> advertising = AdvertisingDataParser.Parse(e.data);
            if (advertising.Any())
            {
                foreach (AdvertisingData item in advertising)
                {
                    info.Advertising.Add(item);
                }
            }

            OptionalValue<string> valueOrNone = advertising.GetAdvertisingName();
            // The name is looked up only in this packet's data. If it is absent, the entry stays
            // nameless, so a later type 4 packet for the same address can still complete it.
            if (!valueOrNone)
            {
                this.logger.ZeroLogDebug($"Device [{{0}}:bytearray] has invalid <empty> advertising name", address);
                return;
            }

            info.AdvertisingName = valueOrNone.Value;

            var deviceLogger = this.loggerFactory.CreateLogger<BluegigaLowLevelDevice>();
            var lowLevelDevice = new BluegigaLowLevelDevice(
                this, address, e.address_type, info.Advertising, e.rssi, deviceLogger);

            // Emitted here with this scan response's RSSI and address type.
            this.deviceFoundSubject.OnNext(lowLevelDevice);
        }
    }
}
