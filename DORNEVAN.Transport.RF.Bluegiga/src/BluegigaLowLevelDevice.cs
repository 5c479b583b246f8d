using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Collections;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Threading;
using DORNEVAN.Transport.Extensions;
using DORNEVAN.Transport.RF.Bluegiga.DFU;
using DORNEVAN.Transport.RF.Extensions;
using Author.GlobalConf;
using Bluegiga.BLE.Events.ATTClient;
using Bluegiga.BLE.Events.Connection;
using Bluegiga.BLE.Events.GAP;
using Bluegiga.BLE.Responses.ATTClient;
using Gress;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// Establishes connection and provides <see cref="ILowLevelDevice"/> wrapper for Bluegiga device in <b>Master role</b>.
/// </summary>
internal sealed class BluegigaLowLevelDevice : ILowLevelDevice, IBleBootloaderSwitchExtension, IBleDfuPacketUploaderExtension, IBleSlsServiceExtension, IBleBlsServiceExtension, IBleTagServiceExtension, IBleServiceReaderExtension
{
    /// <summary>
    /// Receives the raw bytes of TX-characteristic notifications from OnATTClientAttributeValue and
    /// passes them to every stream added through RegisterDataStream; OnDisposing empties it.
    /// </summary>
    private readonly DORNEVAN.Common.Collections.DataStreamEventSource dataStreamEventSource = new();

    /// <summary>
    /// Backing store for ServicesDiscovered, kept as an int holding 0 or 1 so Interlocked can
    /// operate on it; ConnectAsync is the only writer and sets it from the discovery result.
    /// </summary>
    private volatile int serviceDiscovered;

    /// <summary>
    /// Holds the dongle-lost and device-disconnected subscriptions made in the constructor;
    /// disposing it in OnDisposing stops both from touching the connection handle.
    /// </summary>
    private readonly CompositeDisposable disposables = new();
    private readonly BluegigaLowLevelDeviceManager deviceManager;
    /// <summary>
    /// The module's handle for the current link, or InvalidConnectionHandle when there is none;
    /// every command builder receives it cast to byte, and every event handler compares the event's
    /// connection field against that byte.
    /// </summary>
    private volatile int connectionHandle = InvalidConnectionHandle;

    /// <summary>
    /// Native BGLib instance taken from the manager's module connection; the constructor and each
    /// operation attach their event handlers directly to it.
    /// </summary>
    private readonly global::Bluegiga.BGLib bglib;

    private readonly ILogger<BluegigaLowLevelDevice> logger;

    private readonly BluegigaAdvertisingInfoService advertisingInfoService;
    private readonly CharacteristicsCache characteristicsCache;
    /// <summary>
    /// Sent with Address in the connect command built by TryConnectAsync.
    /// </summary>
    private readonly byte addressType;

    /// <summary>
    /// 5500 ms; bounds the connect attempt, the stop and restart of scanning around connect and
    /// disconnect, and the wait for the disconnect event.
    /// </summary>
    private readonly static TimeSpan DefaultTimeoutTimeSpan = TimeSpan.FromMilliseconds(DefaultTimeout);
    /// <summary>
    /// 15000 ms; bounds characteristic discovery in DiscoverServicesAsync.
    /// </summary>
    private readonly static TimeSpan DefaultDiscoveryTimeoutTimeSpan = TimeSpan.FromMilliseconds(DefaultDiscoveryTimeout);

    /// <summary>
    /// Payloads longer than this are split by WriteToAttributeAsync, so a 45-byte payload leaves as
    /// several packets of at most 20 bytes, each awaited before the next one is sent.
    /// </summary>
    private const int AttMaximumTransmissionUnit = 20;

    /// <summary>
    /// Also becomes OperationTimeout, which InitCharacteristicAsync always uses and PushToUARTAsync
    /// uses when the caller passes a zero timeout.
    /// </summary>
    private const int DefaultTimeout = 5500;

    private const int DefaultDiscoveryTimeout = 15000;

    /// <summary>
    /// Sentinel for "no link"; IsConnected is true exactly when the handle differs from it.
    /// </summary>
    private const byte InvalidConnectionHandle = 0xFF;

    /// <summary>
    /// Written from the connect path and read only by ConnectAsync; the value survives disconnects
    /// because no other code resets it.
    /// </summary>
    private bool ServicesDiscovered // here and inside of all events we use interlocks to provide "synchronization" context because just don't want to manage context thread during of several events from diferent methods (context switching flood)
    {
        // CompareExchange with 0 and 0 writes only when the value is already 0, so the call
        // returns the current value without changing it.
        get => Interlocked.CompareExchange(ref serviceDiscovered, 0, 0) != 0;
        set
        {
            int original;

            // Reads the current value and swaps in the new one, retrying if another thread changed
            // the field in between; the net effect is an atomic store.
            do
                original = serviceDiscovered;
            while (Interlocked.CompareExchange(ref serviceDiscovered, value ? 1 : 0, original) != original);
        }
    }

    /// <summary>
    /// Reads use the volatile field directly; writes use the same retrying CompareExchange loop as
    /// ServicesDiscovered.
    /// </summary>
    private int ConnectionHandle // basically same as for ServicesDiscovered
    {
        get => connectionHandle;
        set
        {
            int original;

            do
                original = connectionHandle;
            while (Interlocked.CompareExchange(ref connectionHandle, value, original) != original);
        }
    }

    #region ILowLevelDevice Remarks

    public IObservable<TagInformation> TagInformationChanged { get; }
    /// <summary>
    /// Connection state comes from the handle alone, so clearing the handle in the disconnect or
    /// dongle-lost subscription makes every later IsConnected check false.
    /// </summary>
    public bool IsConnected => ConnectionHandle != InvalidConnectionHandle;

    /// <summary>
    /// Built in the constructor from the RSSI of scan discovery events whose sender matches
    /// Address.
    /// </summary>
    public IObservable<sbyte> QualityOfSignal { get; }

    public IAdvertisingDataService AdvertisingData => advertisingInfoService;

    public bool HasVariableRateQualityOfSignal => true;

    public bool HasRSSIQualityOfSignal => true;

    public bool HasPseudoPhysicalAddress => false;

    public sbyte InitialQualityOfSignal { get; }

    /// <summary>
    /// The minimum and maximum bounds the RSSI range reported in dBm; OfflineQualityOfSignal (-128)
    /// is also handed to RSSILogic as its offline value.
    /// </summary>
    public sbyte MinimalQualityOfSignal => -90;

    public sbyte MaximalQualityOfSignal => -30;

    public sbyte OfflineQualityOfSignal => -128;

    public PHY_IFACE DeviceType => PHY_IFACE.COM_IFACE_BLUEGIGA;

    public PhysicalAddress Address { get; private set; }

    public bool RequiresByteStuffing => true;

    public bool IsDisposed { get; private set; }

    public ILowLevelDeviceManager Manager => deviceManager;

    /// <summary>
    /// Fixed to DefaultTimeout in the constructor and never changed afterwards.
    /// </summary>
    private int OperationTimeout { get; }

    #endregion

    /// <summary>
    /// Validates every reference argument, takes BGLib from the manager, and gives this device its
    /// own CharacteristicsCache on the same module connection. It then wires the subscriptions that
    /// keep ConnectionHandle in step with the module and builds the signal and tag streams.
    /// </summary>
    public BluegigaLowLevelDevice(BluegigaLowLevelDeviceManager deviceManager, PhysicalAddress address, byte addressType, BluegigaAdvertisingInfoService advertisingInfoService, sbyte initialQoS, ILogger<BluegigaLowLevelDevice> logger)
    {
        this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
        this.bglib = deviceManager.ModuleConnection.NativeBGLib;

        this.Address = address ?? throw new ArgumentNullException(nameof(address));
        this.addressType = addressType;
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.advertisingInfoService = advertisingInfoService ?? throw new ArgumentNullException(nameof(advertisingInfoService));
        this.characteristicsCache = new CharacteristicsCache(deviceManager.ModuleConnection, logger);

        this.InitialQualityOfSignal = initialQoS;
        var conn = deviceManager.ModuleConnection;

        // Setup listeners
        bglib.BLEEventATTClientAttributeValue += OnATTClientAttributeValue;

        // When the dongle connection is lost, the device is marked disconnected at once, without
        // waiting for a disconnect event that cannot arrive.
        conn.ConnectionLost
            .Subscribe(e => {
                ConnectionHandle = InvalidConnectionHandle;
                logger?.ZeroLogError("Lost connection to dongle! Operation aborted!");
            })
            .DisposeWith(disposables);

        // Only disconnect events for this link are handled, and only while it is still marked
        // connected, so events for other connections, or a repeat after the handle was cleared,
        // are ignored.
        conn.DeviceDisconnected
            .Where(e => e.connection == (byte)ConnectionHandle)
            .Where(e => IsConnected)
            .Subscribe(e => {
                // The cache call runs first, while the handle still names the link; IsNotifying
                // and IsIndicating checks elsewhere then decide whether later operations write the
                // CCC again.
                characteristicsCache.ChangeDisabledNoficationsOnAll();
                ConnectionHandle = InvalidConnectionHandle;

                // The converted reason is used only in the log line, next to the raw reason code.
                var reason = e.ConvertBleDisconnectReason();
                logger?.ZeroLogInformation("DEVICE: Disconnect, Connection={0}, Reason={1} [{2}]", e.connection, e.reason, reason);
            })
            .DisposeWith(disposables);

        // The RSSI feed consists of scan discovery events whose sender address converts to this
        // device's Address; RSSILogic receives the initial and offline values alongside it.
        QualityOfSignal = new RSSILogic(conn.DeviceDiscovered.Where(e => e.sender.ToPhysicalAddress().Equals(Address)).Select(e => e.rssi), initialQoS, OfflineQualityOfSignal);

        // Each TIS characteristic feeds its own stream that converts the first byte of the value:
        // number, battery and tag type as unsigned ints, RSSI as a signed byte, so 0xC4 becomes
        // -60. CombineLatest emits nothing until all four have produced a value; after that, a new
        // value on any one emits a TagInformation carrying the latest values of the others.
        // Publish with RefCount shares one set of BGLib handlers among all subscribers and
        // detaches them when the last subscriber leaves.
        TagInformationChanged = this.OnATTClientAttributeValueListen(CharacteristicType.TisNumber, static b => (int)b[0])
            .CombineLatest(
                this.OnATTClientAttributeValueListen(CharacteristicType.TisRssi, static b => (sbyte)b[0]),
                this.OnATTClientAttributeValueListen(CharacteristicType.TisBattery, static b => (int)b[0]),
                this.OnATTClientAttributeValueListen(CharacteristicType.TisTagType, static b => (int)b[0]),
                static (number, rssi, battery, tagType) => new TagInformation(number, rssi, battery, tagType)
            )
            .Publish()
            .RefCount();

        // Fixed timeout used by CCC writes and by the default UART timeout.
        this.OperationTimeout = DefaultTimeout;
    }

    /// <summary>
    /// A second call returns at once. Cleanup only detaches handlers and subscriptions; it sends
    /// nothing to the module.
    /// </summary>
    public void Dispose()
    {
        if (IsDisposed) return;

        OnDisposing(disposing: true);
        // Set after cleanup; operations then return ObjectDisposedException, except
        // PullFromServiceAsync, which throws it.
        IsDisposed = true;
    }

    /// <summary>
    /// Registered streams receive the bytes of every TX notification for the current link.
    /// </summary>
    public void RegisterDataStream(IDataStream dataStream) => dataStreamEventSource.Register(dataStream);

    public void UnregisterDataStream(IDataStream dataStream) => dataStreamEventSource.Unregister(dataStream);

    /// <summary>
    /// Detaches the constructor's attribute-value handler, drops every registered stream and
    /// disposes the connection subscriptions. Handlers held by TagInformationChanged subscribers
    /// are removed only when those subscribers unsubscribe.
    /// </summary>
    private void OnDisposing(bool disposing)
    {
        bglib.BLEEventATTClientAttributeValue -= OnATTClientAttributeValue;
        dataStreamEventSource.UnregisterAll();
        disposables.Dispose();
    }

    /// <summary>
    /// Switches current device to bootloader mode (used for firmware update).
    /// </summary>
    /// <param name="cancellationToken">Cancallation token which allows to cancel current operation.</param>
    /// <returns>
    /// Awaitable object with <see cref="Core.Result"/> as future result. Caller may verify the result object to know whether operation done successfully.
    /// </returns>
    /// <exception cref="OperationCanceledException">Operation cancelled.</exception>
    /// <exception cref="InvalidOperationException">Operation failed, <see cref="Exception.InnerException"/> contains details (if any).</exception>
    /// <exception cref="NotSupportedException">Device doesn't support <b>Button Less DFU</b> service.</exception>
    public async ValueTask<Common.Result> SwitchToBootloaderAsync(CancellationToken cancellationToken)
    {
        // Cancellation is checked before any radio traffic; an unconnected device is connected on
        // demand, which also runs discovery on the first successful connect.
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException(cancellationToken);
        if (!IsConnected) { var result = await ConnectAsync(cancellationToken).ConfigureAwait(false); if (!result) return new InvalidOperationException("Failed to connect to device to switch to bootloader", result.Exception); }

        // The DFU characteristic is looked up after connecting, so a cache filled by this
        // connect's discovery can be used.
        var characteristic = characteristicsCache.Select(CharacteristicType.ButtonlessDfu);
        if (!characteristic.HasValue) return new NotSupportedException("Unable to find DFU support; characteristic is not supported by device");
        var value = characteristic.Value;

        if (!value.IsValid) return new NotSupportedException("Unable to find DFU support; characteristic is in invalid state (parsing problem)");

        // The reply is awaited as an attribute-value event on this same handle, so indication is
        // enabled first whenever the cached state says it is not already on.
        if (!value.IsIndicating)
        {
            var result = await InitCharacteristicAsync(value, CccValue.Indicate, cancellationToken).ConfigureAwait(false);
            if (!result) return new InvalidOperationException("Unable to switch DFU characteristic to intication", result.Exception);
        }

        // Uses the fixed BledConstants.OperationTimeout rather than any caller value; the write
        // and the wait for the reply are each bounded by it.
        var uploadResult = await WriteToAttributeAndWaitAsync(BledConstants.CEnterDFU, value.Handle, BledConstants.OperationTimeout, cancellationToken).ConfigureAwait(false);
        if (!uploadResult) return new InvalidOperationException("Failed to switch DFU mode", uploadResult.Exception);

        var args = uploadResult.Value;

        // A reply must contain at least three bytes, and only a third byte equal to 1 counts as
        // success; any other value fails the switch.
        if (args.value is null || args.value.Length < 3)
            return new InvalidOperationException("Failed to switch DFU mode; insufficient response from device");

        if (args.value[2] != 1)
            return new InvalidOperationException("Failed to switch DFU mode; device response doen's inidicate success state");

        return Common.Result.Ok();
    }

    /// <summary>
    /// Uploads files with firmware to device, specifically to DFU service after switching it to boot mode.
    /// </summary>
    /// <param name="initPacketStream">Content of packet with <b>DAT</b> data.</param>
    /// <param name="firmwarePacketStream">Content of packet with <b>BIN</b> data.</param>
    /// <param name="progress">Instance of object to report progress to if any.</param>
    /// <param name="cancellationToken">Cancallation token which allows to cancel current operation.</param>
    /// <returns>
    /// Awaitable object with <see cref="Core.Result"/> as future result. Caller may verify the result object to know whether operation done successfully.
    /// </returns>
    /// <exception cref="OperationCanceledException">Operation cancelled.</exception>
    /// <exception cref="InvalidOperationException">Operation failed, <see cref="Exception.InnerException"/> contains details (if any).</exception>
    /// <exception cref="NotSupportedException">Device doesn't support known method of <b>Device Firmware Update</b>.</exception>
    /// <exception cref="CharacteristicNotFoundException">Device doesn't support <b>Device Firmware Update</b>, because <i>key characteristic</i> is not found.</exception>
    /// <exception cref="FormatException">Device doesn't support <b>Device Firmware Update</b>, because <i>key characteristic</i> with invalid format found.</exception>
    public async ValueTask<Common.Result> UploadDfuPackageAsync(Stream initPacketStream, Stream firmwarePacketStream, IProgress<Percentage> progress, CancellationToken cancellationToken)
    {
        // There is no connect step here; both executors receive this device and its cache and
        // perform their own transfers.
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException(cancellationToken);

        // Progress weights are 1 for the init packet and 50 for the firmware, so the init transfer
        // covers about 1/51 (around 2%) of the combined progress.
        ProgressMuxer progressMuxer = progress.CreateMuxer();

        IProgress<Percentage> initFileProgress = progressMuxer.CreateInput(1); // weight 1 of progress for init packet transfer
        IProgress<Percentage> firmwarePacketProgress = progressMuxer.CreateInput(50); // weight 50 of progress for firmware transfer

        var initPacketUploader = new DfuInitPacketExecutor(this, characteristicsCache);
        var firmwareUploader = new DfuFirmwarePacketExecutor(this, characteristicsCache);

        try
        {
            // The init packet must succeed before any firmware byte is sent; its failed result is
            // returned unchanged.
            var initSendResult = await initPacketUploader.Invoke(initPacketStream, initFileProgress, cancellationToken).ConfigureAwait(false);
            if (!initSendResult) return initSendResult;

            var firmwareSendResult = await firmwareUploader.Invoke(firmwarePacketStream, firmwarePacketProgress, cancellationToken).ConfigureAwait(false);
            return firmwareSendResult;
        }
        finally
        {
            // Runs on success, failure and exception alike, so the device is always left
            // disconnected after an upload attempt.
            if (IsConnected)
                await DisconnectAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Asynchronously retrieves the radio power of the device.
    /// </summary>
    /// <param name="timeout">Timeout within which process have to be finished.</param>
    /// <param name="cancellationToken">Instance of <see cref="CancellationToken"/> allows to cancel current operation.</param>
    /// <returns>Result with <see cref="sbyte"/> is device power value in dBm.</returns>
    public async ValueTask<Common.Result<sbyte>> GetRadioPowerAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Cancellation is checked first; the characteristic is looked up before connecting, so a
        // device without SLS in the cache returns NotSupported without opening a link.
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException(cancellationToken);

        var slsCharacteristicValue = characteristicsCache.Select(CharacteristicType.Sls);
        if (!slsCharacteristicValue.HasValue) return new NotSupportedException("Unable to find SLS service and it's primary characteristic");

        if (!IsConnected) { var result = await ConnectAsync(cancellationToken).ConfigureAwait(false); if (!result) return new InvalidOperationException("Failed to connect device to get radio power from SLS service", result.Exception); }

        var slsCharacteristic = slsCharacteristicValue.Value;
        // Reads through ReadFromAttributeAsync with the caller's timeout; that call already
        // rejects empty values, so the checks below act as a second guard.
        var valueReceivedResult = await ReadFromAttributeAsync(slsCharacteristic.Handle, timeout, cancellationToken).ConfigureAwait(false);
        if (!valueReceivedResult) return new InvalidOperationException("Failed to read radio power value from SLS service", valueReceivedResult.Exception);

        var deviceData = valueReceivedResult.Value;
        if (deviceData.IsEmpty) return new InvalidOperationException("Inpit buffer (radio power) from SLS service is empty");

        var slsData = deviceData;
        if (slsData.Length < 1) return new InvalidOperationException("Insufficient buffer (radio power) from SLS service");

        // The first byte is read as signed dBm, e.g. 0xFC becomes -4; any further bytes are
        // ignored.
        return (sbyte)slsData[0];
    }

    /// <summary>
    /// Asynchronously sets the radio power of the device.
    /// </summary>
    /// <param name="power"></param>
    /// <param name="timeout">Timeout within which process have to be finished.</param>
    /// <param name="cancellationToken">Instance of <see cref="CancellationToken"/> allows to cancel current operation.</param>
    /// <returns>
    /// Awaitable object with <see cref="bool"/> as future result; during completion it indicates whether “set” operation done successfully;
    /// </returns>
    /// <exception cref="OperationCanceledException">Operation cancelled.</exception>
    /// <exception cref="InvalidOperationException">Operation failed, <see cref="Exception.InnerException"/> contains details (if any).</exception>
    /// <exception cref="NotSupportedException">Device doesn't support or allow managing its power</exception>
    public async ValueTask<Common.Result> SetRadioPowerAsync(sbyte power, TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException(cancellationToken);

        var slsCharacteristicValue = characteristicsCache.Select(CharacteristicType.Sls);
        if (!slsCharacteristicValue.HasValue) return new NotSupportedException("Unable to find SLS service and it's primary characteristic");

        if (!IsConnected) { var result = await ConnectAsync(cancellationToken).ConfigureAwait(false); if (!result) return new InvalidOperationException("Failed to connect device to set radio power in SLS service", result.Exception); }

        // The power is sent as one byte in two's complement, so -4 is written as 0xFC.
        var data = new byte[] { (byte)power };
        var slsCharacteristic = slsCharacteristicValue.Value;

        // Uses a write request (useWriteCommand false), so success means the module reported the
        // procedure as completed for this handle.
        return await WriteToAttributeAsync(data, slsCharacteristic.Handle, timeout, false, ct: cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets emergency battery level.
    /// </summary>
    /// <param name="timeout">Timeout within which process have to be finished.</param>
    /// <param name="cancellationToken">Instance of <see cref="CancellationToken"/> allows to cancel current operation.</param>
    /// <returns>
    /// Awaitable object with <see cref="Core.Result"/> as future result; as result it contains <see cref="byte"/> as value of emergency battery level.
    /// </returns>
    /// <exception cref="OperationCanceledException">Operation cancelled.</exception>
    /// <exception cref="InvalidOperationException">Operation failed, <see cref="Exception.InnerException"/> contains details (if any).</exception>
    /// <exception cref="NotSupportedException">Device doesn't support managing emergency battery level (BLS).</exception>
    public async ValueTask<Common.Result<byte>> GetEmergencyBatteryLevelAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Follows the same pattern as GetRadioPowerAsync: cancellation, cache lookup, connect on
        // demand, then a read of the BLS characteristic.
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException("Get emergency battery level command has been cancelled", cancellationToken);

        var characteristicValue = characteristicsCache.Select(CharacteristicType.Bls);
        if (!characteristicValue) return new NotSupportedException("Unable to find BLS service and it's primary characteristic");

        var blsCharacteristic = characteristicValue.Value;

        if (!IsConnected) { var result = await ConnectAsync(cancellationToken).ConfigureAwait(false); if (!result) return new InvalidOperationException("Failed to connect to device to get emergency battery level", result.Exception); }

        var reading = await ReadFromAttributeAsync(blsCharacteristic.Handle, timeout, cancellationToken).ConfigureAwait(false);
        if (!reading) return new InvalidOperationException("Unable to read data from characterstic to get emergency battery level", reading.Exception);

        DeviceData data = reading.Value;
        if (data.IsEmpty) return new InvalidOperationException("Unable to interpret emtpy input as emergency battery level");
        if (data.Length < 1) return new InvalidOperationException($"Insufficient input to interpret it as emergency battery level; actual: [{data.Length}]; awaiting: [1]");

        // The first byte is returned unsigned (0–255); any further bytes are ignored.
        return data[0];
    }

    /// <summary>
    /// Asynchronously sets emergency battery level.
    /// </summary>
    /// <param name="timeout">Timeout within which process have to be finished.</param>
    /// <param name="cancellationToken">Instance of <see cref="CancellationToken"/> allows to cancel current operation.</param>
    /// <returns>
    /// Awaitable object with <see cref="Core.Result"/> as future result;
    /// </returns>
    /// <exception cref="OperationCanceledException">Operation cancelled.</exception>
    /// <exception cref="InvalidOperationException">Operation failed, <see cref="Exception.InnerException"/> contains details (if any).</exception>
    /// <exception cref="NotSupportedException">Device doesn't support managing emergency battery level (BLS).</exception>
    public async ValueTask<Common.Result> SettEmergencyBatteryLevelAsync(byte level, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Connects on demand and writes the level as a single byte using a write request.
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException("Set emergency battery level command has been cancelled", cancellationToken);

        var characteristicValue = characteristicsCache.Select(CharacteristicType.Bls);
        if (!characteristicValue) return new NotSupportedException("Unable to find BLS service and it's primary characteristic");

        var blsCharacteristic = characteristicValue.Value;

        if (!IsConnected) { var result = await ConnectAsync(cancellationToken).ConfigureAwait(false); if (!result) return new InvalidOperationException("Failed to connect to device to set emergency battery level", result.Exception); }

        var data = new byte[] { level };
        return await WriteToAttributeAsync(data, blsCharacteristic.Handle, timeout, false, ct: cancellationToken);
    }

    /// <summary>
    /// Asynchronously check if current device is working with (has sources for) tags and expose information from them.
    /// </summary>
    /// <returns> <c>True</c> - tag messages change support, <c>False</c> - unsupported.</returns>
    public bool HasTagListeningSupport() => characteristicsCache.HasCharacteristic(CharacteristicType.TisNumber) ||
        characteristicsCache.HasCharacteristic(CharacteristicType.TisRssi) ||
        characteristicsCache.HasCharacteristic(CharacteristicType.TisBattery) ||
        characteristicsCache.HasCharacteristic(CharacteristicType.TisTagType);

    /// <summary>
    /// Asynchronously starts getting updates for tag information.
    /// </summary>
    /// <returns>Awaitable object with <see cref="Core.Result"/> as future result.</returns>
    public async ValueTask<Common.Result> StartListenTagChangesAsync(CancellationToken cancellationToken)
    {
        // There is no connect step here; the CCC writes below go out on the current connection
        // handle.
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException("Start listen TIS service has been cancelled", cancellationToken);

        var tisNumberCharacteristic = characteristicsCache.Select(CharacteristicType.TisNumber);
        var tisRssiCharacteristic = characteristicsCache.Select(CharacteristicType.TisRssi);
        var tisBatteryCharacteristic = characteristicsCache.Select(CharacteristicType.TisBattery);
        var tisTagTypeCharacteristic = characteristicsCache.Select(CharacteristicType.TisTagType);

        // NotSupported is returned only when all four are missing; any subset that is present is
        // handled.
        if (!tisNumberCharacteristic && !tisRssiCharacteristic && !tisBatteryCharacteristic && !tisTagTypeCharacteristic)
            return new NotSupportedException("TIS service is not supported by this device");

        // Absent characteristics become default values, and every later use is guarded by
        // HasValue, so those defaults are never read.
        var tisNumerCharacteristic = tisNumberCharacteristic.HasValue ? tisNumberCharacteristic.Value : default;
        // All present characteristics are checked for a CCC descriptor before any write, so one
        // lacking it rejects the call before notifications change on any other.
        if (tisNumberCharacteristic.HasValue && !tisNumerCharacteristic.HasCCC)
            return new InvalidOperationException("TIS number characterstic doesn't support CCC");

        var tisRssisCharacteristic = tisRssiCharacteristic.HasValue ? tisRssiCharacteristic.Value : default;
        if (tisRssiCharacteristic.HasValue && !tisRssisCharacteristic.HasCCC)
            return new InvalidOperationException("TIS RSSI characterstic doesn't support CCC");

        var tisBatteriesCharacteristic = tisBatteryCharacteristic.HasValue ? tisBatteryCharacteristic.Value : default;
        if (tisBatteryCharacteristic.HasValue && !tisBatteriesCharacteristic.HasCCC)
            return new InvalidOperationException("TIS Battery characterstic doesn't support CCC");

        var tisTagTypesCharacteristic = tisTagTypeCharacteristic.HasValue ? tisTagTypeCharacteristic.Value : default;
        if (tisTagTypeCharacteristic.HasValue && !tisTagTypesCharacteristic.HasCCC)
            return new InvalidOperationException("TIS Tag Type characterstic doesn't support CCC");

        // Writes the CCC only for characteristics not already notifying. Processing stops at the
        // first failure, so characteristics switched earlier in this call stay enabled.
        if (tisNumberCharacteristic.HasValue && !tisNumerCharacteristic.IsNotifying)
        {
            var result = await InitCharacteristicAsync(tisNumerCharacteristic, CccValue.Notify, cancellationToken).ConfigureAwait(false);
            if (!result) return new InvalidOperationException("Unable to switch TIS Number characteristic to Notify", result.Exception);
        }

        if (tisRssiCharacteristic.HasValue && !tisRssisCharacteristic.IsNotifying)
        {
            var result = await InitCharacteristicAsync(tisRssisCharacteristic, CccValue.Notify, cancellationToken).ConfigureAwait(false);
            if (!result) return new InvalidOperationException("Unable to switch TIS Number characteristic to Notify", result.Exception);
        }

        if (tisBatteryCharacteristic.HasValue && !tisBatteriesCharacteristic.IsNotifying)
        {
            var result = await InitCharacteristicAsync(tisBatteriesCharacteristic, CccValue.Notify, cancellationToken).ConfigureAwait(false);
            if (!result) return new InvalidOperationException("Unable to switch TIS Number characteristic to Notify", result.Exception);
        }

        if (tisTagTypeCharacteristic.HasValue && !tisTagTypesCharacteristic.IsNotifying)
        {
            var result = await InitCharacteristicAsync(tisTagTypesCharacteristic, CccValue.Notify, cancellationToken).ConfigureAwait(false);
            if (!result) return new InvalidOperationException("Unable to switch TIS Number characteristic to Notify", result.Exception);
        }

        return Common.Result.Ok();
    }

    /// <summary>
    /// Asynchronously stops getting updates for tag information.
    /// </summary>
    /// <returns>Awaitable object with <see cref="Core.Result"/> as future result.</returns>
    public async ValueTask<Common.Result> StopListenTagChangesAsync()
    {
        // Mirrors StartListenTagChangesAsync, but writes CccValue.None and only to characteristics
        // currently notifying.
        var tisNumberCharacteristic = characteristicsCache.Select(CharacteristicType.TisNumber);
        var tisRssiCharacteristic = characteristicsCache.Select(CharacteristicType.TisRssi);
        var tisBatteryCharacteristic = characteristicsCache.Select(CharacteristicType.TisBattery);
        var tisTagTypeCharacteristic = characteristicsCache.Select(CharacteristicType.TisTagType);

        if (!tisNumberCharacteristic && !tisRssiCharacteristic && !tisBatteryCharacteristic && !tisTagTypeCharacteristic)
            return new NotSupportedException("TIS service is not supported by this device");

        var tisNumerCharacteristic = tisNumberCharacteristic.HasValue ? tisNumberCharacteristic.Value : default;
        if (tisNumberCharacteristic.HasValue && !tisNumerCharacteristic.HasCCC)
            return new InvalidOperationException("TIS number characterstic doesn't support CCC");

        var tisRssisCharacteristic = tisRssiCharacteristic.HasValue ? tisRssiCharacteristic.Value : default;
        if (tisRssiCharacteristic.HasValue && !tisRssisCharacteristic.HasCCC)
            return new InvalidOperationException("TIS RSSI characterstic doesn't support CCC");

        var tisBatteriesCharacteristic = tisBatteryCharacteristic.HasValue ? tisBatteryCharacteristic.Value : default;
        if (tisBatteryCharacteristic.HasValue && !tisBatteriesCharacteristic.HasCCC)
            return new InvalidOperationException("TIS Battery characterstic doesn't support CCC");

        var tisTagTypesCharacteristic = tisTagTypeCharacteristic.HasValue ? tisTagTypeCharacteristic.Value : default;
        if (tisTagTypeCharacteristic.HasValue && !tisTagTypesCharacteristic.HasCCC)
            return new InvalidOperationException("TIS Tag Type characterstic doesn't support CCC");

        if (tisNumberCharacteristic.HasValue && tisNumerCharacteristic.IsNotifying)
        {
            // Passes CancellationToken.None, so stopping cannot be cancelled; each write is
            // bounded only by OperationTimeout.
            var result = await InitCharacteristicAsync(tisNumerCharacteristic, CccValue.None, CancellationToken.None).ConfigureAwait(false);
            if (!result) return new InvalidOperationException("Unable to switch TIS Number characteristic to None", result.Exception);
        }

        if (tisRssiCharacteristic.HasValue && tisRssisCharacteristic.IsNotifying)
        {
            var result = await InitCharacteristicAsync(tisRssisCharacteristic, CccValue.None, CancellationToken.None).ConfigureAwait(false);
            if (!result) return new InvalidOperationException("Unable to switch TIS RSSI characteristic to None", result.Exception);
        }

        if (tisBatteryCharacteristic.HasValue && tisBatteriesCharacteristic.IsNotifying)
        {
            var result = await InitCharacteristicAsync(tisBatteriesCharacteristic, CccValue.None, CancellationToken.None).ConfigureAwait(false);
            if (!result) return new InvalidOperationException("Unable to switch TIS Battery characteristic to None", result.Exception);
        }

        if (tisTagTypeCharacteristic.HasValue && tisTagTypesCharacteristic.IsNotifying)
        {
            var result = await InitCharacteristicAsync(tisTagTypesCharacteristic, CccValue.None, CancellationToken.None).ConfigureAwait(false);
            if (!result) return new InvalidOperationException("Unable to switch TIS Tag Type characteristic to None", result.Exception);
        }

        return Common.Result.Ok();
    }

    /// <summary>
    /// Asynchronously tries to establish connection with device and discovers its services if not done yet.
    /// </summary>
    /// <param name="cancellationToken">Cancelation token.</param>
    /// <returns>Awaitable object with <see cref="Common.Result"/> as future result indicating whether connection established succesfully.</returns>
    /// <exception cref="OperationCanceledException">Further operation (with connection or disconnection) cancelled.</exception>
    /// <exception cref="ObjectDisposedException">Device disposed or already in disposing.</exception>
    public async ValueTask<Common.Result> ConnectAsync(CancellationToken cancellationToken)
    {
        // Checks run in order: disposed, then already connected (which returns Ok without
        // rediscovery), then cancellation.
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice)); if (IsConnected) return Common.Result.Ok(); if (cancellationToken.IsCancellationRequested) return new OperationCanceledException("Connection procedure has been cancelled", cancellationToken);

        // An active scan is stopped before connecting. The linked source only provides a timeout,
        // and all three attempts share its single 5.5 s budget. The retry helper is set to ignore
        // exceptions, so a scan that fails to stop does not abort the connect.
        if (deviceManager.IsInScanning)
        {
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken.None);
            cts.CancelAfter(DefaultTimeoutTimeSpan);

            await TaskEx.RetryAsync(() => deviceManager.EndScanningAsync(cts.Token), 3, cancellationToken).OverrideExceptionHandlerWithIgnoreAll().ConfigureAwait(false);
        }

        // Links the caller's token to a 5.5 s timeout; TryConnectAsync has no timer of its own, so
        // this timeout is what limits the wait for the connection status event.
        using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, CancellationToken.None))
        {
            cts.CancelAfter(DefaultTimeoutTimeSpan);

            var result = await TryConnectAsync(cts.Token).FreeContext();
            if (!result) return result;
        }

        // Because only this method writes the flag, characteristics are discovered after the first
        // successful connect and reused from the cache on later reconnects.
        if (!ServicesDiscovered)
        {
            var result = await DiscoverServicesAsync(cancellationToken).FreeContext();
            ServicesDiscovered = result.IsSuccess;

            // A failed discovery tears the link down, so IsConnected does not stay true for a
            // device whose characteristics are unknown.
            if (!result) { await DisconnectAsync().ConfigureAwait(false); return result; }
        }

        return Common.Result.Ok();
    }

    /// <summary>
    /// Asynchronously tries to disconnect with remote device.
    /// </summary>
    /// <returns>Awaitable object with <see cref="Common.Result"/> as future result. Call it after <see cref="ConnectAsync"/>.</returns>
    public async ValueTask<Common.Result> DisconnectAsync()
    {
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        if (!IsConnected) return Common.Result.Ok();

        // Captured before sending, because the constructor's disconnect subscription can reset
        // ConnectionHandle before this handler runs; matching against the copy still recognises
        // the event.
        byte currentConnection = (byte)ConnectionHandle;
        var disconnectCommand = DeviceCommands.PrepareDisconnectCommand(currentConnection);

        logger?.ZeroLogInformation("Disconnect from device (by client), Connection={0}", currentConnection);

        // RunContinuationsAsynchronously keeps the awaiting code from running inline on the BGLib
        // thread that raises the event.
        TaskCompletionSource<DisconnectedEventArgs> taskCompletionSource = new(TaskCreationOptions.RunContinuationsAsynchronously);
        DisconnectedEventHandler handler = (sender, e) => {
            if (e.connection != currentConnection)
                return; // not our connection

            taskCompletionSource.TrySetResult(e);
        };
        try
        {
            // Attached before the command is sent, so a disconnect event that arrives quickly is
            // not missed.
            bglib.BLEEventConnectionDisconnected += handler;

            // Sending cannot be cancelled; the wait below is bounded by DefaultTimeoutTimeSpan
            // instead.
            var sendResult = await deviceManager.ModuleConnection.SendCommandAsync(disconnectCommand, CancellationToken.None).ConfigureAwait(false);
            if (!sendResult) return new InvalidOperationException("Failed to disconnect from device", sendResult.Exception);

            var awaitResult = await taskCompletionSource.Task.WaitAsync(DefaultTimeoutTimeSpan).ToResult(configureAwait: true).ConfigureAwait(false);
            if (!awaitResult) return new InvalidOperationException("Failed to disconnect from device", awaitResult.Exception);

            var disconnectedArgs = awaitResult.Value;
            // Reinterprets the ushort reason in place as BledErrorCodes. Success yields Ok; any
            // other reason yields a failure whose message is the converted reason text.
            var error = Unsafe.As<ushort, BledErrorCodes>(ref Unsafe.AsRef(in disconnectedArgs.reason));

            return error != BledErrorCodes.Success ? new InvalidOperationException(disconnectedArgs.ConvertBleDisconnectReason().ToString()) : Common.Result.Ok();
        }
        finally
        {
            bglib.BLEEventConnectionDisconnected -= handler;

            // Runs on every exit path once the handler is detached: if the manager reports
            // scanning, scanning is started again with up to five attempts sharing one
            // uncancellable 5.5 s budget, and exceptions are ignored.
            if (deviceManager.IsInScanning)
            {
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken.None);
                cts.CancelAfter(DefaultTimeoutTimeSpan);

                await TaskEx.RetryAsync(() => deviceManager.BeginScanningAsync(cts.Token), 5, CancellationToken.None).OverrideExceptionHandlerWithIgnoreAll().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// This method uses <see href="UART Service: BB96E5C4-00DB-4D20-81EA-0A444C80C3EB" /> to send any data as is.
    /// </summary>
    /// <param name="data">Array of <see cref="byte"/>.</param>
    /// <param name="fastPath"></param>
    /// <param name="timeout"></param>
    /// <param name="ct">Instance of <see cref="CancellationToken"/> whose allows, as usual in .NET, to cancel current operation.</param>
    /// <returns>Result of emit operation.</returns>
    /// <exception cref="OperationCanceledException">Exception indicating that current operation cancelled by caller code using <paramref name="ct"/> which was passed here as parameter.</exception>
    public async ValueTask<Common.Result> PushToUARTAsync(DeviceData data, bool fastPath, TimeSpan timeout, CancellationToken ct)
    {
        // Unlike the SLS and BLS operations, this method does not connect on demand; it fails when
        // there is no link.
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        if (ct.IsCancellationRequested) return new OperationCanceledException(ct);

        if (!IsConnected) return new InvalidOperationException("Device is not connected");

        // Incoming UART data arrives as notifications on TX, which OnATTClientAttributeValue
        // forwards to data streams, while outgoing data is written to RX.
        var txCharacteristic = characteristicsCache.Select(CharacteristicType.Tx);
        var rxCharacteristic = characteristicsCache.Select(CharacteristicType.Rx);

        if (!txCharacteristic.HasValue) return new InvalidOperationException("No TX characteristic of UART service for current device");

        var currentTxCharacteristic = txCharacteristic.Value;
        if (!currentTxCharacteristic.HasCCC) return new InvalidOperationException("No Client Control available for TX characteristic");

        if (!rxCharacteristic.HasValue) return new InvalidOperationException("No RX characteristic of UART service for current device");

        var currentRxCharacteristic = rxCharacteristic.Value;

        // A default (zero) timeout selects OperationTimeout, which is 5500 ms.
        var tm = timeout == default ? TimeSpan.FromMilliseconds(OperationTimeout) : timeout;

        // Notifications on TX are enabled before the first write so replies to the pushed data
        // reach the registered streams.
        if (!currentTxCharacteristic.IsNotifying)
        {
            var notifyResult = await InitCharacteristicAsync(currentTxCharacteristic, CccValue.Notify, ct).ConfigureAwait(false);
            if (!notifyResult) return new InvalidOperationException("Unable to switch UART characteristic to notification", notifyResult.Exception);
        }

        // fastPath selects the write command, whose completion is the module's response to the
        // command; otherwise a write request is used and completion is the procedure-completed
        // event.
        return await WriteToAttributeAsync(data.AsReadOnlyMemory(), currentRxCharacteristic.Handle, tm, fastPath, ct);
    }

    /// <summary>
    /// Reads data from the characteristic which corresponds to the requested service.
    /// </summary>
    /// <param name="dataServiceType">Instance of <see cref="DataServiceType"/> which points on service to get buffer.</param>
    /// <param name="cancellationToken">Instance of <see cref="CancellationToken"/> api with standard semantics.</param>
    /// <returns>Result of read operation.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="BluegigaLowLevelDevice"/> disposed.</exception>
    public ValueTask<Common.Result<DeviceData>> PullFromServiceAsync(DataServiceType dataServiceType, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Disposal throws here instead of returning a failed result; every other problem is
        // returned as a result.
        if (IsDisposed) throw new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        if (cancellationToken.IsCancellationRequested) return Common.Result.Cancelled<DeviceData>(cancellationToken);

        if (!IsConnected) return Common.Result.InvalidOperation<DeviceData>("Device is not connected to read some data from service");

        // A data service type with no mapping converts to default and is rejected before the cache
        // lookup.
        var characteristicType = dataServiceType.ConvertDataServiceType();
        if (characteristicType == default)
            return Common.Result.InvalidOperation<DeviceData>("Unable convert upper-level service to known one for device");

        var characteristicValue = characteristicsCache.Select(characteristicType);
        if (!characteristicValue.HasValue)
            return Common.Result.InvalidOperation<DeviceData>($"Requested characteristic [{characteristicType}] is not supported by this device");

        CharacteristicHandle characteristic = characteristicValue.Value;

        // No connect step; the Task from ReadFromAttributeAsync is wrapped directly in a
        // ValueTask.
        return new ValueTask<Common.Result<DeviceData>>(ReadFromAttributeAsync(characteristic.Handle, timeout, cancellationToken));
    }

    /// <summary>
    /// Writes provided bytes into an attribute of the connected <see cref="BluegigaLowLevelDevice"/>.
    /// Core method for sending any bytes to device.
    /// </summary>
    /// <param name="data">Bytes which should be written to <see cref="BluegigaLowLevelDevice"/>.</param>
    /// <param name="attributeHandle">GATT handle of attribute to write <paramref name="data"/> in.</param>
    /// <param name="timeout">Instance of <see cref="TimeSpan"/> to indicate timeout of current operation.</param>
    /// <param name="useWriteCommand">Instance of <see cref="bool"/> value to select whether to use Write Command instead of Write Attribute.</param>
    /// <param name="ct">Cancelation token.</param>
    /// <returns>Awaitable object with <see cref="Core.Result"/> as future result indicates operation result.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="BluegigaLowLevelDevice"/> disposed.</exception>
    internal async ValueTask<Common.Result> WriteToAttributeAsync(ReadOnlyMemory<byte> data, ushort attributeHandle, TimeSpan timeout, bool useWriteCommand, CancellationToken ct)
    {
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));

        // Data longer than the transmission unit is split into packets of the transmission unit size
        if (data.Length <= AttMaximumTransmissionUnit)
            return await InternalWriteAttributeAsync(data, attributeHandle, timeout, useWriteCommand, ct).ConfigureAwait(false);

        // Packets are written strictly in order, each waiting for its own confirmation. The first
        // failure stops the loop and reports the packet index and its bytes in hex; the remaining
        // packets are not sent. A 20-byte payload takes the single-write path above, while 21
        // bytes or more come through here.
        var packets = data.Packetize(AttMaximumTransmissionUnit);
        foreach (var packet in packets)
        {
            var result = await InternalWriteAttributeAsync(packet, attributeHandle, timeout, useWriteCommand, ct).ConfigureAwait(false);
            if (!result) return new InvalidOperationException($"Failed to send packet [{packet.Index}]: [{packet.Data.Length}:{Convert.ToHexString(packet.Data.Span)}]");
        }

        return Common.Result.Ok();
    }

    /// <summary>
    /// Writes bytes into <paramref name="attributeHandle"/> and waits for the value reported back by the same attribute.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="attributeHandle"></param>
    /// <param name="timeout"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    /// <exception cref="OperationCanceledException">Exception indicating that current operation cancelled by caller code using <paramref name="ct"/> which was passed here as parameter.</exception>
    /// <exception cref="ObjectDisposedException"><see cref="BluegigaLowLevelDevice"/> disposed.</exception>
    internal async ValueTask<Common.Result<AttributeValueEventArgs>> WriteToAttributeAndWaitAsync(ReadOnlyMemory<byte> data, ushort attributeHandle, TimeSpan timeout, CancellationToken ct)
    {
        // The handler is attached before writing and completes on the first attribute-value event
        // for this connection and handle. The write phase and the reply wait are each bounded by
        // timeout, so the whole call can take up to twice that value.
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));

        // Captured once, so the filter keeps matching the link that was current when the call
        // started.
        byte connection = (byte)ConnectionHandle;
        var taskCompletionSource = new TaskCompletionSource<AttributeValueEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        AttributeValueEventHandler handler = (sender, e) => {
            if (e.connection != connection || e.atthandle != attributeHandle)
                return;

            taskCompletionSource.TrySetResult(e);
        };
        try
        {
            bglib.BLEEventATTClientAttributeValue += handler;

            // Always uses write requests, so each packet's delivery is confirmed before the reply
            // wait begins.
            var awaitResult = await WriteToAttributeAsync(data, attributeHandle, timeout, useWriteCommand: false, ct).ConfigureAwait(false);
            if (!awaitResult) return new Common.Result<AttributeValueEventArgs>(awaitResult.Exception);
            return await taskCompletionSource.Task.WaitAsync(timeout, ct).ToResult(configureAwait: true).ConfigureAwait(false);
        }
        finally
        {
            bglib.BLEEventATTClientAttributeValue -= handler;
        }
    }

    /// <summary>
    /// Sends a read request and completes with the first attribute-value event for this connection
    /// and handle. A disconnect event on the same link fails the wait with the reason text. An
    /// empty value is treated as a failure, and any other awaited result is returned unchanged.
    /// </summary>
    internal async Task<Common.Result<DeviceData>> ReadFromAttributeAsync(ushort attributeHandle, TimeSpan timeout, CancellationToken ct)
    {
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));

        byte connection = (byte)ConnectionHandle;
        var command = DeviceCommands.PrepareReadAttributeCommand(connection, attributeHandle);

        var taskCompletionSource = new TaskCompletionSource<DeviceData>(TaskCreationOptions.RunContinuationsAsynchronously);
        DisconnectedEventHandler disconnectedHandler = (sender, e) => {
            if (e.connection != connection)
                return;

            taskCompletionSource.TrySetException(new Exception(ErrorCodeConv.ToString(e.reason)));
        };

        AttributeValueEventHandler attributeValueHandler = (sender, e) => {
            if (e.connection != connection || e.atthandle != attributeHandle)
                return;

            taskCompletionSource.TrySetResult(new DeviceData(e.value));
        };
        try
        {
            // Both handlers are attached before the command is sent, so neither the value nor a
            // disconnect can slip past between send and wait.
            bglib.BLEEventConnectionDisconnected += disconnectedHandler;
            bglib.BLEEventATTClientAttributeValue += attributeValueHandler;

            var sendResult = await deviceManager.ModuleConnection.SendCommandAsync(command, ct).ConfigureAwait(false);
            if (!sendResult) return new InvalidOperationException("Failed to send read attribute command", sendResult.Exception);

            var awaitResult = await taskCompletionSource.Task.WaitAsync(timeout, ct).ToResult(configureAwait: true).ConfigureAwait(false);
            if (!awaitResult) return new InvalidOperationException("Failed to get data from attribute on read request", awaitResult.Exception);

            var data = awaitResult.Value;
            if (data.IsEmpty) return new InvalidOperationException("Received empty bytes from read attribute command request");

            // Logs the byte count and hex dump of every successful read at trace level.
            logger.ZeroLogTrace("Read {0} bytes: {1}", data.Length, data.Hex);
            return awaitResult;
        }
        finally
        {
            bglib.BLEEventConnectionDisconnected -= disconnectedHandler;
            bglib.BLEEventATTClientAttributeValue -= attributeValueHandler;
        }
    }

    /// <summary>
    /// Performs exactly one write without splitting. With useWriteCommand, completion is the
    /// module's response to the write command; otherwise it is the procedure-completed event for
    /// this characteristic handle. A disconnect on the link fails either mode. Unlike the other
    /// write methods, any exception is caught and returned as a failed result.
    /// </summary>
    internal async ValueTask<Common.Result> InternalWriteAttributeAsync(ReadOnlyMemory<byte> data, ushort attributeHandle, TimeSpan timeout, bool useWriteCommand, CancellationToken ct)
    {
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));

        byte connection = (byte)ConnectionHandle;
        var writeAttributeCommand = useWriteCommand ? DeviceCommands.PrepareWriteCommand(connection, attributeHandle, data) : DeviceCommands.PrepareWriteAttribute(connection, attributeHandle, data);
        // The non-generic source carries only completion or failure, since neither mode returns a
        // value.
        var taskCompletionSource = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

        DisconnectedEventHandler disconnectedHandler = (sender, e) => {
            if (e.connection != connection)
                return;

            taskCompletionSource.TrySetException(new Exception(ErrorCodeConv.ToString(e.reason)));
        };

        // Filtered by connection alone; a nonzero result fails the write with the converted error
        // text.
        WriteCommandEventHandler responseHandler = (sender, e) => { // write command triggers response event
            if (e.connection != connection)
                return;

            if (e.result == 0) // SUCCESS
            {
                taskCompletionSource.TrySetResult();
                return;
            }

            taskCompletionSource.TrySetException(new InvalidOperationException(ErrorCodeConv.ToString(e.result)));
        };

        // Filtered by both connection and characteristic handle, so completions of other
        // procedures on the same link are ignored.
        ProcedureCompletedEventHandler procedureComplitedHandler = (sender, e) => {
            if (e.connection != connection || e.chrhandle != attributeHandle)
                return; // different connection or attribute (not awaiting response)

            if (e.result == 0) // SUCCESS
            {
                taskCompletionSource.TrySetResult();
                return;
            }

            taskCompletionSource.TrySetException(new InvalidOperationException(ErrorCodeConv.ToString(e.result)));
        };

        try
        {
            bglib.BLEEventConnectionDisconnected += disconnectedHandler;

            // Only the handler for the chosen mode is attached, and the finally block detaches
            // that same handler.
            if (useWriteCommand)
            {
                bglib.BLEResponseATTClientWriteCommand += responseHandler;
            }
            else
            {
                bglib.BLEEventATTClientProcedureCompleted += procedureComplitedHandler;
            }

            var sendResult = await deviceManager.ModuleConnection.SendCommandAsync(writeAttributeCommand, ct).ConfigureAwait(false);
            if (!sendResult)
            {
                logger.ZeroLogError("Failed to send {0} command bytes to BLED: {1}; User data: {2}", writeAttributeCommand.Length, Convert.ToHexString(writeAttributeCommand), Convert.ToHexString(data.Span));
                return new InvalidOperationException(useWriteCommand ? "Unable to send write command to device" : "Unable to send write attribute to device", sendResult.Exception);
            }

            // Bounded by both the caller's timeout and the token; a timeout or cancellation
            // arrives as a failed result.
            var awaitResult = await taskCompletionSource.Task.WaitAsync(timeout, ct).ToResult(configureAwait: true).ConfigureAwait(false);
            if (!awaitResult)
            {
                logger.ZeroLogTrace("Failed to receive bytes [{0}:{1}] sent confirmation", data.Span.Length, Convert.ToHexString(data.Span));
                return new InvalidOperationException("Failed to send data to BLE-device", awaitResult.Exception);
            }

            logger.ZeroLogTrace(useWriteCommand ? "Written [{0}:{1}] bytes using: write command" : "Written [{0}:{1}] bytes using: write attribute", data.Span.Length, Convert.ToHexString(data.Span));

            return Common.Result.Ok();
        }
        catch (Exception ex)
        {
            // Any exception raised in the block, for example by the send, is logged at trace level
            // and returned as a failure instead of propagating.
            logger.ZeroLogTrace(ex, "Unable to write to attribute");
            return ex;
        }
        finally
        {
            bglib.BLEEventConnectionDisconnected -= disconnectedHandler;

            if (useWriteCommand) bglib.BLEResponseATTClientWriteCommand -= responseHandler;
            else bglib.BLEEventATTClientProcedureCompleted -= procedureComplitedHandler;
        }
    }

    /// <summary>
    /// Builds <i>Client Characteristic Control</i> command value for provided <paramref name="ccc"/> <see cref="CccValue"/>.
    /// </summary>
    /// <param name="handle"><see cref="CharacteristicHandle"/> which contains all handles (at first we need <see cref="CharacteristicHandle.CccNativeHandle"/>).</param>
    /// <param name="ccc">Instance of <see cref="CccValue"/> value to swith them to.</param>
    /// <returns>Instance of <see cref="Core.Result"/>.</returns>
    [SkipLocalsInit]
    internal async ValueTask<Common.Result> InitCharacteristicAsync(CharacteristicHandle handle, CccValue ccc, CancellationToken cancellationToken)
    {
        // Maps the requested CccValue to its byte constant and writes it to the characteristic's
        // CCC descriptor handle using a write request. The cached state in handle.Ccc is updated
        // only after the write succeeds.
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException(cancellationToken);

        byte[] cccBytes = null;
        // Always uses OperationTimeout; callers cannot supply their own timeout for CCC writes.
        var timeout = TimeSpan.FromMilliseconds(OperationTimeout);

        // Any CccValue other than None, Notify or Indicate is rejected before anything is sent.
        if (ccc == CccValue.None) cccBytes = BledConstants.CccValueNone;
        else if (ccc == CccValue.Notify) cccBytes = BledConstants.CccValueNotification;
        else if (ccc == CccValue.Indicate) cccBytes = BledConstants.CccValueIndication;
        else return new InvalidOperationException("Invalid value for Client Characteristic Control");

        var writeResult = await WriteToAttributeAsync(cccBytes, handle.CccNativeHandle, timeout, false, ct: cancellationToken).ConfigureAwait(false);
        if (!writeResult) return new InvalidOperationException($"Failed to set Client Characteristic Control for [{handle.Type}] characteristic");

        handle.Ccc = ccc;

        return Common.Result.Ok();
    }

    /// <summary>
    /// Sends a connect command for Address and addressType with fixed link parameters, then waits
    /// on the status event for that address. There is no timer of its own; the token from
    /// ConnectAsync carries the 5.5 s timeout.
    /// </summary>
    private async ValueTask<Common.Result> TryConnectAsync(CancellationToken ct)
    {
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));

        TaskCompletionSource<global::Bluegiga.BLE.Events.Connection.StatusEventArgs> taskCompletionSource = new(TaskCreationOptions.RunContinuationsAsynchronously);
        var command = DeviceCommands.PrepareConnectCommand(Address, addressType, 6, 60, 400, 0);

        global::Bluegiga.BLE.Events.Connection.StatusEventHandler handler = (sender, e) => {
            // Status events are matched by address, not by handle, because the handle is not known
            // until the first status event arrives.
            if (!e.address.ToPhysicalAddress().Equals(Address))
                return; // status of another device

            // A status event counts as connected only when both bits of mask 5 are set in the
            // flags. Any other status event for this address fails the attempt at once instead of
            // waiting for a later one.
            if ((e.flags & 5) == (5))
                taskCompletionSource.TrySetResult(e);
            else
                taskCompletionSource.TrySetException(new Exception($"Couldn't connect to address: {e.address}"));
        };

        try
        {
            bglib.BLEEventConnectionStatus += handler;

            var sendResult = await deviceManager.ModuleConnection.SendCommandAsync(command, ct).ConfigureAwait(false);
            if (!sendResult) return new InvalidOperationException("Unable to send connection command to device", sendResult.Exception);

            var awaitResult = await taskCompletionSource.Task.WaitAsync(ct).ToResult(configureAwait: true).ConfigureAwait(false);
            if (!awaitResult) return new InvalidOperationException("Unable to connect to device", awaitResult.Exception);

            var statusArgs = awaitResult.Value;
            logger?.ZeroLogTrace("DEVICE: Connected at [{0}] with Handle={1}, Interval={2}, Timeout={3}, Latency={4}",
                   Convert.ToHexString(statusArgs.address), statusArgs.connection, statusArgs.conn_interval, statusArgs.timeout, statusArgs.latency);

            // Storing the handle is what makes IsConnected true; it happens only after a matching
            // status event with the required flags.
            ConnectionHandle = statusArgs.connection;

            return Common.Result.Ok();
        }
        finally
        {
            // Detached on every path, so later status events for this address cannot complete a
            // finished attempt.
            bglib.BLEEventConnectionStatus -= handler;
        }
    }

    // Performed only after connection event
    private async Task<Common.Result> DiscoverServicesAsync(CancellationToken ct)
    {
        // Uses the handle set by TryConnectAsync and gives the cache up to 15 s, also ending early
        // on the caller's token. The cache must then report its minimal set of services, or the
        // whole discovery counts as failed.
        if (IsDisposed) return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));

        byte activeConnection = (byte)ConnectionHandle;
        using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct, CancellationToken.None))
        {
            cts.CancelAfter(DefaultDiscoveryTimeoutTimeSpan);
            var discoverResult = await characteristicsCache.DiscoverCharacteristicsAsync(activeConnection, cts.Token).ConfigureAwait(false);
            if (!discoverResult) return new InvalidOperationException("Unable to discover device characteristics", discoverResult.Exception);
        }

        return characteristicsCache.HasMinimalServicesAvailable() ? Common.Result.Ok() : new InvalidOperationException("Unable to get minimal services to work with device");
    }

    /// <summary>
    /// Attached for the whole life of the device. Events for other connections, or arriving while
    /// disconnected, are dropped. Only values on the TX characteristic, and only once it is valid
    /// and discovered, are forwarded raw to the data streams.
    /// </summary>
    private void OnATTClientAttributeValue(object sender, AttributeValueEventArgs e)
    {
        if ((e.connection != (byte)ConnectionHandle || !IsConnected))
            return;

        var optionalCharacteristic = characteristicsCache.Select(CharacteristicType.Tx);

        if (optionalCharacteristic.HasValue)
        {
            var characteristic = optionalCharacteristic.Value;
            if (characteristic.IsValid && characteristic.Discovered && e.atthandle == characteristic.Handle)
            {
                var bytes = e.value;

                // The level check avoids building the hex string when debug logging is off.
                if (logger.IsEnabled(LogLevel.Debug))
                    logger.ZeroLogDebug("{0} bytes received: {1}", bytes.Length, Convert.ToHexString(bytes));

                dataStreamEventSource.Trigger(bytes);
            }
        }
    }

    /// <summary>
    /// Builds a cold observable: each subscription attaches its own BGLib handler filtered by
    /// connection and by the handle of the given characteristic type, and passes the raw value
    /// through converter. The cache is looked up on every event, so characteristics discovered
    /// after subscribing are still matched.
    /// </summary>
    private IObservable<TValue> OnATTClientAttributeValueListen<TValue>(CharacteristicType type, Func<byte[], TValue> converter)
    {
        return Observable.Create<TValue>(
            (IObserver<TValue> obs) => {
                AttributeValueEventHandler handler = (sender, e) => {
                    if (e.connection != (byte)ConnectionHandle || !IsConnected)
                        return;

                    var optionalCharacteristic = characteristicsCache.Select(type);

                    if (optionalCharacteristic.HasValue)
                    {
                        var characteristic = optionalCharacteristic.Value;
                        if (characteristic.IsValid && characteristic.Discovered && e.atthandle == characteristic.Handle)
                            obs.OnNext(converter(e.value));
                    }
                };

                this.bglib.BLEEventATTClientAttributeValue += handler;
                // Disposing the subscription detaches the handler and then completes the observer,
                // so downstream operators such as CombineLatest see completion.
                return Disposable.Create(() => {
                    this.bglib.BLEEventATTClientAttributeValue -= handler;

                    obs.OnCompleted();
                });
            }
        );
    }
}
