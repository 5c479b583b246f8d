/*
 * Drives one BLE peripheral through a Bluegiga dongle, sending BGLib commands through the device
 * manager's module connection and matching the BGLib events that answer them. Most operations
 * follow one pattern: capture the current connection handle, attach a local BGLib event handler,
 * send the command, await a TaskCompletionSource with a timeout, then detach the handler in a
 * finally block. The connection handle is the shared state: TryConnectAsync sets it from the
 * connection status event, and the disconnect and connection-lost subscriptions reset it.
 * ConnectAsync discovers the GATT characteristics into a cache, and every later read, write and
 * CCC change looks its handles up there. Notifications from the UART TX characteristic are
 * forwarded to registered data streams, and the four tag-information characteristics are combined
 * into one TagInformation stream.
 */
using System.Net.NetworkInformation;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Collections;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Threading;
using DORNEVAN.Transport.Extensions;
using DORNEVAN.Transport.RF.Bluegiga.DFU;
using DORNEVAN.Transport.RF.Extensions;
using Bluegiga.BLE.Events.ATTClient;
using Bluegiga.BLE.Events.Connection;
using Bluegiga.BLE.Events.GAP;
using Bluegiga.BLE.Responses.ATTClient;
using Gress;
using Microsoft.Extensions.Logging;
using static DORNEVAN.Transport.RF.Bluegiga.BluegigaConversions;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class BluegigaLowLevelDevice : ILowLevelDevice, IBleBootloaderSwitchExtension, IBleDfuPacketUploaderExtension, IBleSlsServiceExtension, IBleBlsServiceExtension, IBleTagServiceExtension, IBleServiceReaderExtension
{
    /// <summary>
    /// Largest payload sent in a single ATT write. WriteToAttributeAsync sends anything up to this
    /// length in one write and hands longer data to Packetize with this size, so a 45-byte payload
    /// takes the packetized path.
    /// </summary>
    private const int AttMaximumTransmissionUnit = 20;
    /// <summary>
    /// 3500 ms. This is the limit for the connect attempt and for stopping or restarting scanning,
    /// and it becomes OperationTimeout, which CCC writes and UART pushes without their own timeout
    /// use.
    /// </summary>
    private const int DefaultTimeout = 3500;
    /// <summary>
    /// 5000 ms. This caps characteristic discovery and the wait for the module to confirm a
    /// disconnect.
    /// </summary>
    private const int DefaultDiscoveryTimeout = 5000;
    private static readonly TimeSpan DefaultTimeoutTimeSpan = TimeSpan.FromMilliseconds(DefaultTimeout);
    private static readonly TimeSpan DefaultDiscoveryTimeoutTimeSpan = TimeSpan.FromMilliseconds(DefaultDiscoveryTimeout);
    /// <summary>
    /// Marks the not-connected state. IsConnected compares against it, and it is the initial value
    /// of connectionHandle.
    /// </summary>
    private const byte InvalidConnectionHandle = 0xFF;

    /// <summary>
    /// Receives the payloads of TX characteristic notifications in OnATTClientAttributeValue and
    /// passes them to the streams added by RegisterDataStream.
    /// </summary>
    private readonly DataStreamEventSource dataStreamEventSource = new();
    /// <summary>
    /// Holds the constructor's subscriptions to the module connection's ConnectionLost and
    /// DeviceDisconnected streams. OnDisposing disposes them.
    /// </summary>
    private readonly CompositeDisposable disposables = [];
    private readonly BluegigaLowLevelDeviceManager deviceManager;
    private readonly global::Bluegiga.BGLib bglib;
    private readonly ILogger<BluegigaLowLevelDevice> logger;
    private readonly BluegigaAdvertisingInfoService advertisingInfoService;
    /// <summary>
    /// DiscoverServicesAsync fills this for the current connection. Every operation takes its
    /// attribute handles and CCC state from it through Select.
    /// </summary>
    private readonly CharacteristicsCache characteristicsCache;
    /// <summary>
    /// Passed unchanged into the connect command built in TryConnectAsync, next to the device
    /// address.
    /// </summary>
    private readonly byte addressType;

    /// <summary>
    /// Stored as an int, 1 or 0, so that it can be written with Interlocked.CompareExchange.
    /// </summary>
    private volatile int serviceDiscovered;
    /// <summary>
    /// ConnectAsync sets this after each discovery attempt, and it is never reset on disconnect.
    /// Discovery therefore runs once per object lifetime unless it failed. The setter repeats
    /// CompareExchange until the value it read is still in place when it writes, which in effect
    /// stores 1 or 0 atomically.
    /// </summary>
    private bool ServicesDiscovered
    {
        get => serviceDiscovered != 0;
        set
        {
            int comparandResult;
            do
            {
                comparandResult = serviceDiscovered;
            }
            while (Interlocked.CompareExchange(ref serviceDiscovered, value ? 1 : 0, comparandResult) != comparandResult);
        }
    }

    /// <summary>
    /// Holds the module's connection id while connected and InvalidConnectionHandle otherwise.
    /// BGLib events carry the id as a byte, so every comparison casts this to byte.
    /// </summary>
    private volatile int connectionHandle = InvalidConnectionHandle;
    /// <summary>
    /// TryConnectAsync writes this when a connection comes up. The ConnectionLost and
    /// DeviceDisconnected handlers write it back to invalid. The setter uses the same
    /// compare-exchange loop as ServicesDiscovered.
    /// </summary>
    private int ConnectionHandle
    {
        get => connectionHandle;
        set
        {
            int comparandResult;
            do
            {
                comparandResult = connectionHandle;
            }
            while (Interlocked.CompareExchange(ref connectionHandle, value, comparandResult) != comparandResult);
        }
    }

    public IObservable<TagInformation> TagInformationChanged { get; }
    /// <summary>
    /// Reflects only the stored handle. Nothing is sent to the device to check the link.
    /// </summary>
    public bool IsConnected => ConnectionHandle != InvalidConnectionHandle;
    public IObservable<sbyte> QualityOfSignal { get; }
    public IAdvertisingDataService AdvertisingData => advertisingInfoService;
    public bool HasVariableRateQualityOfSignal => true;
    public bool HasRSSIQualityOfSignal => true;
    public bool HasPseudoPhysicalAddress => false;
    public sbyte InitialQualityOfSignal { get; }
    /// <summary>
    /// Lower end of the RSSI range reported for this device. MaximalQualityOfSignal is the upper
    /// end.
    /// </summary>
    public sbyte MinimalQualityOfSignal => -90;
    public sbyte MaximalQualityOfSignal => -30;
    /// <summary>
    /// Handed to RSSILogic in the constructor as its offline value.
    /// </summary>
    public sbyte OfflineQualityOfSignal => -128;
    public GlobalConf.PHY_IFACE DeviceType => GlobalConf.PHY_IFACE.BLE;
    public PhysicalAddress Address { get; private set; }
    public bool RequiresByteStuffing => true;
    public bool IsDisposed { get; private set; }
    public ILowLevelDeviceManager Manager => deviceManager;

    /// <summary>
    /// Set once in the constructor to DefaultTimeout and read as milliseconds.
    /// </summary>
    private int OperationTimeout { get; }

    /// <summary>
    /// Attaches the long-lived BGLib and module-connection handlers before any connection exists,
    /// so they also see events for connections made later. It builds the signal and tag-information
    /// streams but sends nothing to the device.
    /// </summary>
    public BluegigaLowLevelDevice(
        BluegigaLowLevelDeviceManager deviceManager,
        PhysicalAddress address,
        byte addressType,
        IReadOnlyList<AdvertisingData> advertisingInfo,
        sbyte initialQoS,
        ILogger<BluegigaLowLevelDevice> logger)
    {
        this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
        // Every device from the same manager shares this BGLib instance, so each event handler in
        // this class must filter events by connection id and often by attribute handle.
        this.bglib = deviceManager.ModuleConnection.NativeBGLib;
        this.Address = address ?? throw new ArgumentNullException(nameof(address));
        this.addressType = addressType;
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

        advertisingInfoService = new BluegigaAdvertisingInfoService(advertisingInfo);
        characteristicsCache = new CharacteristicsCache(deviceManager.ModuleConnection, logger);
        InitialQualityOfSignal = initialQoS;

        BluegigaModuleConnection moduleConnection = deviceManager.ModuleConnection;
        // Stays attached until OnDisposing. It is the path by which UART notifications reach the
        // data streams.
        bglib.BLEEventATTClientAttributeValue += OnATTClientAttributeValue;

        // When the dongle link itself is lost, the handle is cleared without checking which
        // connection the device had, because no connection can survive that.
        moduleConnection.ConnectionLost
            .Subscribe(e =>
            {
                ConnectionHandle = InvalidConnectionHandle;
                logger?.ZeroLogError("Lost connection to dongle! Operation aborted!");
            })
            .DisposeWith(disposables);

        // Both filters run when each event arrives and read the handle at that moment. While
        // disconnected, the handle is 0xFF, and the IsConnected filter drops events whose
        // connection byte happens to equal 0xFF.
        moduleConnection.DeviceDisconnected
            .Where(e => e.connection == (byte)ConnectionHandle)
            .Where(e => IsConnected)
            .Subscribe(e =>
            {
                // Called before the handle is cleared, so the cached CCC state is changed while
                // the disconnect is handled. The CCC flags are what the IsNotifying and
                // IsIndicating checks read on the next connection.
                characteristicsCache.ChangeDisabledNoficationsOnAll();
                ConnectionHandle = InvalidConnectionHandle;
                var reason = ConvertBleDisconnectReason(e);
                logger?.ZeroLogInformation("DEVICE: Disconnect, Connection={0}, Reason={1} [{2}]", e.connection, e.reason, reason);
            })
            .DisposeWith(disposables);

        // RSSI comes from the manager's discovery (scan) reports whose sender address matches this
        // device. New values therefore arrive only while the manager reports this device.
        QualityOfSignal = new RSSILogic(
            moduleConnection.DeviceDiscovered.Where(e => BluegigaHelper.ToPhysicalAddress(e.sender).Equals(Address)).Select(e => e.rssi),
            initialQoS,
            OfflineQualityOfSignal);

        // CombineLatest emits its first TagInformation only after each of the four characteristics
        // has produced a value, then once on every later value. Publish with RefCount shares one
        // set of four BGLib handlers among all subscribers: the first subscriber attaches them,
        // and the last one to unsubscribe detaches them. The RSSI byte is reinterpreted as signed,
        // so 0xC4 becomes -60.
        TagInformationChanged = this.OnATTClientAttributeValueListen(CharacteristicType.TisNumber, b => (int)b[0])
            .CombineLatest(
                this.OnATTClientAttributeValueListen(CharacteristicType.TisRssi, b => unchecked((sbyte)b[0])),
                this.OnATTClientAttributeValueListen(CharacteristicType.TisBattery, b => (int)b[0]),
                this.OnATTClientAttributeValueListen(CharacteristicType.TisTagType, b => (int)b[0]),
                (number, rssi, battery, tagType) => new TagInformation(number, rssi, battery, tagType))
            .Publish()
            .RefCount();
        OperationTimeout = DefaultTimeout;
    }

    /// <summary>
    /// Can be called more than once, because the second call returns early. It detaches handlers
    /// and disposes subscriptions but sends no disconnect command.
    /// </summary>
    public void Dispose()
    {
        if (IsDisposed)
        {
            return;
        }

        OnDisposing(true);
        IsDisposed = true;
    }

    public void RegisterDataStream(IDataStream dataStream)
    {
        dataStreamEventSource.Register(dataStream);
    }

    public void UnregisterDataStream(IDataStream dataStream)
    {
        dataStreamEventSource.Unregister(dataStream);
    }

    /// <summary>
    /// Connects if needed and makes sure indications are on for the buttonless DFU characteristic.
    /// It then writes the enter-DFU command and waits for the device's reply on the same handle. It
    /// succeeds only if the reply has at least 3 bytes and byte index 2 equals 0x01.
    /// </summary>
    public async ValueTask<Common.Result> SwitchToBootloaderAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        if (!IsConnected)
        {
            Result connectedResult = await ConnectAsync(cancellationToken).ConfigureAwait(false);
            if (!connectedResult)
            {
                return new InvalidOperationException("Failed to connect to device to switch to bootloader", connectedResult.Exception);
            }
        }

        OptionalValue<CharacteristicHandle> characteristicValue = characteristicsCache.Select(CharacteristicType.ButtonlessDfu);
        if (!characteristicValue.HasValue)
        {
            return new NotSupportedException("Unable to find DFU support; characteristic is not supported by device");
        }

        CharacteristicHandle characteristic = characteristicValue.Value;
        if (!characteristic.IsValid)
        {
            return new NotSupportedException("Unable to find DFU support; characteristic is in invalid state (parsing problem)");
        }

        // The reply to the enter-DFU command is read from an attribute value event on this handle,
        // so indications must be on before the write.
        if (!characteristic.IsIndicating)
        {
            Result initCharacteristicResult = await InitCharacteristicAsync(characteristic, CccValue.Indicate, cancellationToken).ConfigureAwait(false);
            if (!initCharacteristicResult)
            {
                return new InvalidOperationException("Unable to switch DFU characteristic to intication", initCharacteristicResult.Exception);
            }
        }

        // The reply wait uses BledConstants.OperationTimeout, not this object's OperationTimeout.
        // That timeout applies to the write confirmation and again to the reply wait.
        Result<AttributeValueEventArgs> writeToAttributeResult = await WriteToAttributeAndWaitAsync(BledConstants.CEnterDFU, characteristic.Handle, BledConstants.OperationTimeout, cancellationToken).ConfigureAwait(false);
        if (!writeToAttributeResult)
        {
            return new InvalidOperationException("Failed to switch DFU mode", writeToAttributeResult.Exception);
        }

        AttributeValueEventArgs response = writeToAttributeResult.Value;
        // The status byte read below sits at index 2, so shorter replies are rejected first.
        if (response.value?.Length < 3)
        {
            return new InvalidOperationException("Failed to switch DFU mode; insufficient response from device");
        }

        if (response.value[2] != 0x01)
        {
            return new InvalidOperationException("Failed to switch DFU mode; device response doen's inidicate success state");
        }

        return Result.Ok();
    }

    /// <summary>
    /// Runs the init-packet executor and then the firmware executor, both built on this device and
    /// its characteristic cache. The firmware step runs only if the init step succeeded. Progress
    /// inputs are weighted 1 and 50, so the init packet fills about 1/51 of the combined progress.
    /// The finally block disconnects whatever the outcome, including exceptions thrown by an
    /// executor.
    /// </summary>
    public async ValueTask<Common.Result> UploadDfuPackageAsync(Stream initPacketStream,
        Stream firmwarePacketStream,
        IProgress<Percentage> progress,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        ProgressMuxer progressMuxer = progress.CreateMuxer();
        IProgress<Percentage> initPacketProgress = progressMuxer.CreateInput(1D);
        IProgress<Percentage> firmwarePacketProgress = progressMuxer.CreateInput(50D);

        DfuInitPacketExecutor initPacketExecutor = new(this, characteristicsCache);
        DfuFirmwarePacketExecutor firmwareExecutor = new(this, characteristicsCache);

        try
        {
            Result initPacketResult = await initPacketExecutor.Invoke(initPacketStream, initPacketProgress, cancellationToken).ConfigureAwait(false);
            return !initPacketResult ? initPacketResult : await firmwareExecutor.Invoke(firmwarePacketStream, firmwarePacketProgress, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            if (IsConnected)
            {
                await DisconnectAsync().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Looks up the SLS characteristic before connecting, then reads its value and reports the
    /// first byte as a signed power. For example, a first byte of 0xFC gives -4.
    /// </summary>
    public async ValueTask<Result<sbyte>> GetRadioPowerAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        var slsCharacteristicValue = characteristicsCache.Select(CharacteristicType.Sls);
        if (!slsCharacteristicValue.HasValue)
        {
            return new NotSupportedException("Unable to find SLS service and it's primary characteristic");
        }

        if (!IsConnected)
        {
            var connectedResult = await ConnectAsync(cancellationToken).ConfigureAwait(false);
            if (!connectedResult)
            {
                return new InvalidOperationException("Failed to connect device to get radio power from SLS service", connectedResult.Exception);
            }
        }

        var characteristic = slsCharacteristicValue.Value;
        var responseResult = await ReadFromAttributeAsync(characteristic.Handle, timeout, cancellationToken).ConfigureAwait(false);
        if (!responseResult)
        {
            return new InvalidOperationException("Failed to read radio power value from SLS service", responseResult.Exception);
        }

        DeviceResponse response = responseResult.Value;
        // ReadFromAttributeAsync already fails on an empty value, so this check and the length
        // check below are further guards on the same condition.
        if (response.IsEmpty)
        {
            return new InvalidOperationException("Inpit buffer (radio power) from SLS service is empty");
        }

        DeviceResponse buffer = response;
        if (buffer.Length < 1)
        {
            return new InvalidOperationException("Insufficient buffer (radio power) from SLS service");
        }

        return unchecked((sbyte)buffer[0]);
    }

    /// <summary>
    /// Connects if needed, then writes one byte as a write request (useWriteCommand is false), so
    /// the result waits for the module's procedure-completed event on the SLS handle.
    /// </summary>
    public async ValueTask<Result> SetRadioPowerAsync(sbyte power, TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        var slsCharacteristicValue = characteristicsCache.Select(CharacteristicType.Sls);
        if (!slsCharacteristicValue.HasValue)
        {
            return new NotSupportedException("Unable to find SLS service and it's primary characteristic");
        }

        if (!IsConnected)
        {
            var connectedResult = await ConnectAsync(cancellationToken).ConfigureAwait(false);
            if (!connectedResult)
            {
                return new InvalidOperationException("Failed to connect device to set radio power in SLS service", connectedResult.Exception);
            }
        }

        // The signed power is stored as its two's-complement byte, so -4 is sent as 0xFC.
        var buffer = new byte[] { unchecked((byte)power) };
        var characteristic = slsCharacteristicValue.Value;
        return await WriteToAttributeAsync(buffer, characteristic.Handle, timeout, false, cancellationToken);
    }

    /// <summary>
    /// Same flow as GetRadioPowerAsync, using the BLS characteristic. The first byte of the value
    /// is returned unchanged as the level.
    /// </summary>
    public async ValueTask<Result<byte>> GetEmergencyBatteryLevelAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException("Get emergency battery level command has been cancelled", cancellationToken);
        }

        OptionalValue<CharacteristicHandle> blsCharacteristicValue = characteristicsCache.Select(CharacteristicType.Bls);
        if (!blsCharacteristicValue)
        {
            return new NotSupportedException("Unable to find BLS service and it's primary characteristic");
        }

        CharacteristicHandle blsCharacteristic = blsCharacteristicValue.Value;
        if (!IsConnected)
        {
            Result connectedResult = await ConnectAsync(cancellationToken).ConfigureAwait(false);
            if (!connectedResult)
            {
                return new InvalidOperationException("Failed to connect to device to get emergency battery level", connectedResult.Exception);
            }
        }

        Result<DeviceResponse> responseResult = await ReadFromAttributeAsync(blsCharacteristic.Handle, timeout, cancellationToken).ConfigureAwait(false);
        if (!responseResult)
        {
            return new InvalidOperationException("Unable to read data from characterstic to get emergency battery level", responseResult.Exception);
        }

        DeviceResponse response = responseResult.Value;
        if (response.IsEmpty)
        {
            return new InvalidOperationException("Unable to interpret emtpy input as emergency battery level");
        }

        // Uses DeviceResponse's explicit conversion to byte[] so that the length check and
        // indexing work on a plain array.
        byte[] buffer = (byte[])response;
        return buffer.Length < 1
            ? new InvalidOperationException($"Insufficient input to interpret it as emergency battery level; actual: [{buffer.Length}]; awaiting: [1]")
            : buffer[0];
    }

    /// <summary>
    /// Connects if needed and writes the single level byte to the BLS characteristic as a confirmed
    /// write request.
    /// </summary>
    public async ValueTask<Result> SettEmergencyBatteryLevelAsync(byte level, TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException("Set emergency battery level command has been cancelled", cancellationToken);
        }

        OptionalValue<CharacteristicHandle> blsCharacteristicValue = characteristicsCache.Select(CharacteristicType.Bls);
        if (!blsCharacteristicValue)
        {
            return new NotSupportedException("Unable to find BLS service and it's primary characteristic");
        }

        CharacteristicHandle blsCharacteristic = blsCharacteristicValue.Value;
        if (!IsConnected)
        {
            Result connectedResult = await ConnectAsync(cancellationToken).ConfigureAwait(false);
            if (!connectedResult)
            {
                return new InvalidOperationException("Failed to connect to device to set emergency battery level", connectedResult.Exception);
            }
        }

        var buffer = new byte[] { level };
        return await WriteToAttributeAsync(buffer, blsCharacteristic.Handle, timeout, false, cancellationToken);
    }

    /// <summary>
    /// Returns true when any one of the four tag-information characteristics is in the cache.
    /// StartListenTagChangesAsync needs all four.
    /// </summary>
    public bool HasTagListeningSupport()
    {
        return characteristicsCache.HasCharacteristic(CharacteristicType.TisNumber) ||
               characteristicsCache.HasCharacteristic(CharacteristicType.TisRssi) ||
               characteristicsCache.HasCharacteristic(CharacteristicType.TisBattery) ||
               characteristicsCache.HasCharacteristic(CharacteristicType.TisTagType);
    }

    /// <summary>
    /// Checks that all four tag-information characteristics exist and have a CCC before it changes
    /// any of them. It then turns on notifications one characteristic at a time, skipping those
    /// already notifying. A failure returns at once, and characteristics switched earlier stay
    /// notifying. It does not connect first, so writes made while disconnected use the invalid
    /// handle.
    /// </summary>
    public async ValueTask<Result> StartListenTagChangesAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException("Start listen TIS service has been cancelled", cancellationToken);
        }

        var tisNumberCharacteristicValue = characteristicsCache.Select(CharacteristicType.TisNumber);
        var tisRssiCharacteristicValue = characteristicsCache.Select(CharacteristicType.TisRssi);
        var tisBatteryCharacteristic = characteristicsCache.Select(CharacteristicType.TisBattery);
        var tisTagTypeCharacteristic = characteristicsCache.Select(CharacteristicType.TisTagType);
        // Returns early when any of the four is missing, so the .Value reads below always have a
        // value.
        if (!tisNumberCharacteristicValue || !tisRssiCharacteristicValue || !tisBatteryCharacteristic || !tisTagTypeCharacteristic)
        {
            return new NotSupportedException("TIS service is not supported by this device");
        }

        var tisNumberCharacteristic = tisNumberCharacteristicValue.Value;
        if (!tisNumberCharacteristic.HasCCC)
        {
            return new InvalidOperationException("TIS number characterstic doesn't support CCC");
        }

        var tisRssiCharacteristic = tisRssiCharacteristicValue.Value;
        if (!tisRssiCharacteristic.HasCCC)
        {
            return new InvalidOperationException("TIS RSSI characterstic doesn't support CCC");
        }

        var tisBatteryCharacteristicValue = tisBatteryCharacteristic.Value;
        if (!tisBatteryCharacteristicValue.HasCCC)
        {
            return new InvalidOperationException("TIS Battery characterstic doesn't support CCC");
        }

        var tisTagTypeCharacteristicValue = tisTagTypeCharacteristic.Value;
        if (!tisTagTypeCharacteristicValue.HasCCC)
        {
            return new InvalidOperationException("TIS Tag Type characterstic doesn't support CCC");
        }

        // Notifications feed the BGLib attribute value events that the
        // OnATTClientAttributeValueListen observables behind TagInformationChanged filter by
        // handle.
        if (!tisNumberCharacteristic.IsNotifying)
        {
            var switchResult = await InitCharacteristicAsync(tisNumberCharacteristic, CccValue.Notify, cancellationToken).ConfigureAwait(false);
            if (!switchResult)
            {
                return new InvalidOperationException("Unable to switch TIS Number characteristic to Notify", switchResult.Exception);
            }
        }

        if (!tisRssiCharacteristic.IsNotifying)
        {
            var switchResult = await InitCharacteristicAsync(tisRssiCharacteristic, CccValue.Notify, cancellationToken).ConfigureAwait(false);
            if (!switchResult)
            {
                return new InvalidOperationException("Unable to switch TIS Number characteristic to Notify", switchResult.Exception);
            }
        }

        if (!tisBatteryCharacteristicValue.IsNotifying)
        {
            var switchResult = await InitCharacteristicAsync(tisBatteryCharacteristicValue, CccValue.Notify, cancellationToken).ConfigureAwait(false);
            if (!switchResult)
            {
                return new InvalidOperationException("Unable to switch TIS Number characteristic to Notify", switchResult.Exception);
            }
        }

        if (!tisTagTypeCharacteristicValue.IsNotifying)
        {
            var switchResult = await InitCharacteristicAsync(tisTagTypeCharacteristicValue, CccValue.Notify, cancellationToken).ConfigureAwait(false);
            if (!switchResult)
            {
                return new InvalidOperationException("Unable to switch TIS Number characteristic to Notify", switchResult.Exception);
            }
        }

        return Result.Ok();
    }

    /// <summary>
    /// Mirrors StartListenTagChangesAsync, turning each notifying characteristic's CCC back to
    /// none. It takes no token and passes CancellationToken.None, so only the write timeouts can
    /// end it early.
    /// </summary>
    public async ValueTask<Result> StopListenTagChangesAsync()
    {
        var number = characteristicsCache.Select(CharacteristicType.TisNumber);
        var rssi = characteristicsCache.Select(CharacteristicType.TisRssi);
        var battery = characteristicsCache.Select(CharacteristicType.TisBattery);
        var tiTagType = characteristicsCache.Select(CharacteristicType.TisTagType);
        if (!number || !rssi || !battery || !tiTagType)
        {
            return new NotSupportedException("TIS service is not supported by this device");
        }

        var numberCharacteristic = number.Value;
        if (!numberCharacteristic.HasCCC)
        {
            return new InvalidOperationException("TIS number characterstic doesn't support CCC");
        }

        var rssiCharacteristic = rssi.Value;
        if (!rssiCharacteristic.HasCCC)
        {
            return new InvalidOperationException("TIS RSSI characterstic doesn't support CCC");
        }

        var batteryCharacteristic = battery.Value;
        if (!batteryCharacteristic.HasCCC)
        {
            return new InvalidOperationException("TIS Battery characterstic doesn't support CCC");
        }

        var tiTagTypeCharacteristic = tiTagType.Value;
        if (!tiTagTypeCharacteristic.HasCCC)
        {
            return new InvalidOperationException("TIS Tag Type characterstic doesn't support CCC");
        }

        if (numberCharacteristic.IsNotifying)
        {
            var switchResult = await InitCharacteristicAsync(numberCharacteristic, CccValue.None, CancellationToken.None).ConfigureAwait(false);
            if (!switchResult)
            {
                return new InvalidOperationException("Unable to switch TIS Number characteristic to None", switchResult.Exception);
            }
        }

        if (rssiCharacteristic.IsNotifying)
        {
            var switchResult = await InitCharacteristicAsync(rssiCharacteristic, CccValue.None, CancellationToken.None).ConfigureAwait(false);
            if (!switchResult)
            {
                return new InvalidOperationException("Unable to switch TIS RSSI characteristic to None", switchResult.Exception);
            }
        }

        if (batteryCharacteristic.IsNotifying)
        {
            var switchResult = await InitCharacteristicAsync(batteryCharacteristic, CccValue.None, CancellationToken.None).ConfigureAwait(false);
            if (!switchResult)
            {
                return new InvalidOperationException("Unable to switch TIS Battery characteristic to None", switchResult.Exception);
            }
        }

        if (tiTagTypeCharacteristic.IsNotifying)
        {
            var switchResult = await InitCharacteristicAsync(tiTagTypeCharacteristic, CccValue.None, CancellationToken.None).ConfigureAwait(false);
            if (!switchResult)
            {
                return new InvalidOperationException("Unable to switch TIS Tag Type characteristic to None", switchResult.Exception);
            }
        }

        return Result.Ok();
    }

    /// <summary>
    /// Checks run in a fixed order: disposed, already connected (success), cancelled. Then, if the
    /// manager is scanning, scanning is stopped, because the connect command is sent only after
    /// that. After the connect, characteristics are discovered once per object. If discovery fails,
    /// the device is disconnected again, so it is never left connected without a usable cache.
    /// </summary>
    public async ValueTask<Result> ConnectAsync(CancellationToken cancellationToken)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        if (IsConnected)
        {
            return Result.Ok();
        }

        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException("Connection procedure has been cancelled", cancellationToken);
        }

        if (deviceManager.IsInScanning)
        {
            // Linked only to CancellationToken.None, so this acts as a plain 3.5 s timer shared by
            // all three EndScanningAsync attempts. The caller's token goes to RetryAsync, and any
            // error from stopping the scan is ignored.
            using var cts1 = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken.None);
            cts1.CancelAfter(DefaultTimeoutTimeSpan);

            await TaskEx.RetryAsync(() => deviceManager.EndScanningAsync(cts1.Token), 3, cancellationToken)
                .OverrideExceptionHandlerWithIgnoreAll()
                .ConfigureAwait(false);
        }

        // Ends the connect wait on either the caller's cancellation or 3.5 s. TryConnectAsync has
        // no timeout of its own, so without this it could wait for a status event that never
        // comes.
        using var cts2 = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, CancellationToken.None);
        cts2.CancelAfter(DefaultTimeoutTimeSpan);

        var tryConnectResult = await TryConnectAsync(cts2.Token).FreeContext();
        if (!tryConnectResult)
        {
            return tryConnectResult;
        }

        if (!ServicesDiscovered)
        {
            // Uses the caller's token, and DiscoverServicesAsync adds its own 5 s limit on top.
            var discoveryServicesResult = await DiscoverServicesAsync(cancellationToken).FreeContext();
            // Stored before the failure branch, so a failed discovery leaves the flag false and
            // the next ConnectAsync tries again.
            ServicesDiscovered = discoveryServicesResult.IsSuccess;
            if (!discoveryServicesResult)
            {
                await DisconnectAsync().ConfigureAwait(false);
                return discoveryServicesResult;
            }
        }

        return Result.Ok();
    }

    /// <summary>
    /// Sends the disconnect command and waits up to 5 s for the module's disconnected event for the
    /// same connection. Any reason other than Success becomes an error. The handle is not cleared
    /// here; the DeviceDisconnected subscription made in the constructor does that. The finally
    /// block restarts scanning when the manager reports scanning.
    /// </summary>
    public async ValueTask<Result> DisconnectAsync()
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        if (!IsConnected)
        {
            return Result.Ok();
        }

        // Captured before the command is sent, so the local handler matches only the connection
        // being closed.
        byte currentConnection = (byte)ConnectionHandle;
        byte[] disconnectCommand = DeviceCommands.PrepareDisconnectCommand(currentConnection);
        logger?.ZeroLogInformation("Disconnect from device (by client), Connection={0}", currentConnection);

        // RunContinuationsAsynchronously keeps the awaiting code from running inline on the thread
        // that raises the BGLib event.
        var taskCompletionSource = new TaskCompletionSource<DisconnectedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            // Attached before the command is sent, so a disconnected event that comes back
            // immediately is not missed.
            bglib.BLEEventConnectionDisconnected += OnDisconnected;

            var sendCommandResult = await deviceManager.ModuleConnection.SendCommandAsync(disconnectCommand, CancellationToken.None).ConfigureAwait(false);
            if (!sendCommandResult)
            {
                return new InvalidOperationException("Failed to disconnect from device", sendCommandResult.Exception);
            }

            var responseResult = await taskCompletionSource.Task.WaitAsync(DefaultDiscoveryTimeoutTimeSpan).ToResult().ConfigureAwait(false);
            if (!responseResult)
            {
                return new InvalidOperationException("Failed to disconnect from device", responseResult.Exception);
            }

            DisconnectedEventArgs response = responseResult.Value;
            // Reads the ushort reason field in place as a BledErrorCodes value, without a
            // conversion call.
            BledErrorCodes reason = Unsafe.As<ushort, BledErrorCodes>(ref Unsafe.AsRef(in response.reason));
            return reason != BledErrorCodes.Success ? new InvalidOperationException(ConvertBleDisconnectReason(response).ToString()) : Result.Ok();
        }
        finally
        {
            bglib.BLEEventConnectionDisconnected -= OnDisconnected;
            // Runs on every exit path, including failures. BeginScanningAsync is retried up to 5
            // times against one shared 3.5 s token, and its errors are ignored.
            if (deviceManager.IsInScanning)
            {
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken.None);
                cts.CancelAfter(DefaultTimeoutTimeSpan);

                await TaskEx.RetryAsync(() => deviceManager.BeginScanningAsync(cts.Token), 5, CancellationToken.None)
                    .OverrideExceptionHandlerWithIgnoreAll()
                    .ConfigureAwait(false);
            }
        }

        void OnDisconnected(object? sender, DisconnectedEventArgs e)
        {
            if (e.connection != currentConnection)
            {
                return;
            }

            taskCompletionSource.TrySetResult(e);
        }
    }

    /// <summary>
    /// Writes outgoing UART data to the RX characteristic and makes sure the TX characteristic is
    /// notifying, because replies arrive as TX notifications that OnATTClientAttributeValue
    /// forwards to the data streams. Unlike the service getters, this never connects and fails if
    /// the device is not connected.
    /// </summary>
    public async ValueTask<Result> PushToUARTAsync(ReadOnlyMemory<byte> data, bool fastPath, TimeSpan timeout, CancellationToken ct)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        if (ct.IsCancellationRequested)
        {
            return new OperationCanceledException(ct);
        }

        if (!IsConnected)
        {
            return new InvalidOperationException("Device is not connected");
        }

        OptionalValue<CharacteristicHandle> txCharacteristicValue = characteristicsCache.Select(CharacteristicType.Tx);
        OptionalValue<CharacteristicHandle> rxCharacteristicValue = characteristicsCache.Select(CharacteristicType.Rx);
        if (!txCharacteristicValue.HasValue)
        {
            return new InvalidOperationException("No TX characteristic of UART service for current device");
        }

        CharacteristicHandle txCharacteristic = txCharacteristicValue.Value;
        if (!txCharacteristic.HasCCC)
        {
            return new InvalidOperationException("No Client Control available for TX characteristic");
        }

        if (!rxCharacteristicValue.HasValue)
        {
            return new InvalidOperationException("No RX characteristic of UART service for current device");
        }

        CharacteristicHandle rxCharacteristic = rxCharacteristicValue.Value;
        // A default (zero) timeout means OperationTimeout, 3500 ms. This timeout applies to each
        // packet's confirmation separately.
        TimeSpan tm = timeout == default ? TimeSpan.FromMilliseconds(OperationTimeout) : timeout;

        if (!txCharacteristic.IsNotifying)
        {
            Result initCharacteristicResult = await InitCharacteristicAsync(txCharacteristic, CccValue.Notify, ct).ConfigureAwait(false);
            if (!initCharacteristicResult)
            {
                return new InvalidOperationException("Unable to switch UART characteristic to notification", initCharacteristicResult.Exception);
            }
        }

        // With fastPath true, data goes out as write commands that complete on the module's
        // command response. Otherwise it goes out as write requests that complete on the
        // procedure-completed event.
        return await WriteToAttributeAsync(data, rxCharacteristic.Handle, tm, fastPath, ct);
    }

    /// <summary>
    /// Maps the upper-level service type to a characteristic and reads it. A disposed object throws
    /// here, while the other failure cases come back as Result values.
    /// </summary>
    public ValueTask<Result<DeviceResponse>> PullFromServiceAsync(DataServiceType dataServiceType, TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<DeviceResponse>(cancellationToken);
        }

        if (!IsConnected)
        {
            return Result.InvalidOperation<DeviceResponse>("Device is not connected to read some data from service");
        }

        var characteristicType = ConvertDataServiceType(dataServiceType);
        // The default CharacteristicType is treated as a service type with no matching
        // characteristic.
        if (characteristicType == default)
        {
            return Result.InvalidOperation<DeviceResponse>("Unable convert upper-level service to known one for device");
        }

        var characteristicValue = characteristicsCache.Select(characteristicType);
        if (!characteristicValue.HasValue)
        {
            return Result.InvalidOperation<DeviceResponse>($"Requested characteristic [{characteristicType}] is not supported by this device");
        }

        var characteristic = characteristicValue.Value;
        return new ValueTask<Result<DeviceResponse>>(ReadFromAttributeAsync(characteristic.Handle, timeout, cancellationToken));
    }

    /// <summary>
    /// Only the Wait service is accepted, and it succeeds at once without touching the device.
    /// Every other service returns NotSupported.
    /// </summary>
    public ValueTask<Result> RunSpecialService(DeviceServiceType service, object? arg, CancellationToken ct)
    {
        return service == DeviceServiceType.Wait ? Result.Ok() : Result.NotSupported("Service not supported");
    }

    /// <summary>
    /// Data up to 20 bytes goes out in a single write. Longer data is written packet by packet in
    /// order, and each packet waits for its own confirmation. The first failed packet stops the
    /// loop and is reported by index and hex content; packets sent before it are not undone.
    /// </summary>
    internal async ValueTask<Result> WriteToAttributeAsync(ReadOnlyMemory<byte> data, ushort attributeHandle, TimeSpan timeout, bool useWriteCommand, CancellationToken ct)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        if (data.Length <= AttMaximumTransmissionUnit)
        {
            return await InternalWriteAttributeAsync(data, attributeHandle, timeout, useWriteCommand, ct).ConfigureAwait(false);
        }

        var packetEnumerable = data.Packetize(AttMaximumTransmissionUnit);
        ReadOnlyMemoryPacketizer<byte> packetEnumerator = packetEnumerable.GetEnumerator();
        while (packetEnumerator.MoveNext())
        {
            ReadOnlyMemoryPacket<byte> packet = packetEnumerator.Current;
            if (!await InternalWriteAttributeAsync(packet, attributeHandle, timeout, useWriteCommand, ct).ConfigureAwait(false))
            {
                return new InvalidOperationException($"Failed to send packet [{packet.Index}]: [{packet.Data.Length}:{Convert.ToHexString(packet.Data.Span)}]");
            }
        }

        return Result.Ok();
    }

    /// <summary>
    /// Writes data as confirmed write requests, then waits for an attribute value event from the
    /// same connection and handle, which is the device's reply. The timeout is used by each packet
    /// write and again by the reply wait, so the total time can exceed it.
    /// </summary>
    internal async ValueTask<Result<AttributeValueEventArgs>> WriteToAttributeAndWaitAsync(ReadOnlyMemory<byte> data, ushort attributeHandle, TimeSpan timeout, CancellationToken ct)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        // The handle is read once, so events belonging to a newer connection are ignored by this
        // call's handler.
        byte currentConnection = (byte)ConnectionHandle;

        var taskCompletionSource = new TaskCompletionSource<AttributeValueEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            // Attached before the write, so a reply that arrives before the write's confirmation
            // is still captured.
            bglib.BLEEventATTClientAttributeValue += ProcessAttributeValue;
            var writeResult = await WriteToAttributeAsync(data, attributeHandle, timeout, false, ct).ConfigureAwait(false);
            if (!writeResult)
            {
                return new Result<AttributeValueEventArgs>(writeResult.Exception);
            }

            var waitResult = await taskCompletionSource.Task.WaitAsync(timeout, ct).ToResult().ConfigureAwait(false);
            return waitResult;
        }
        finally
        {
            bglib.BLEEventATTClientAttributeValue -= ProcessAttributeValue;
        }

        void ProcessAttributeValue(object? sender, AttributeValueEventArgs e)
        {
            if (e.connection != currentConnection || e.atthandle != attributeHandle)
            {
                return;
            }

            taskCompletionSource.TrySetResult(e);
        }
    }

    /// <summary>
    /// Sends a read command and waits for the attribute value event for this connection and handle.
    /// A disconnect of the same connection fails the wait with the reason text. An empty value
    /// counts as a failure, so a successful result always holds at least one byte.
    /// </summary>
    internal async Task<Result<DeviceResponse>> ReadFromAttributeAsync(ushort attributeHandle, TimeSpan timeout, CancellationToken ct)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        byte currentConnection = (byte)ConnectionHandle;
        byte[] readAttributeCommand = DeviceCommands.PrepareReadAttributeCommand(currentConnection, attributeHandle);

        var taskCompletionSource = new TaskCompletionSource<DeviceResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            // Both handlers are attached before the command is sent and detached in finally on
            // every path.
            bglib.BLEEventConnectionDisconnected += OnDisconnect;
            bglib.BLEEventATTClientAttributeValue += OnAttributeValue;

            var sendCommandResult = await deviceManager.ModuleConnection.SendCommandAsync(readAttributeCommand, ct).ConfigureAwait(false);
            if (!sendCommandResult)
            {
                return new InvalidOperationException("Failed to send read attribute command", sendCommandResult.Exception);
            }

            var valueResult = await taskCompletionSource.Task.WaitAsync(timeout, ct).ToResult().ConfigureAwait(false);
            if (!valueResult)
            {
                return new InvalidOperationException("Failed to get data from attribute on read request", valueResult.Exception);
            }

            DeviceResponse value = valueResult.Value;
            if (value.IsEmpty)
            {
                return new InvalidOperationException("Received empty bytes from read attribute command request");
            }

            // Hex of the value is logged only at trace level.
            logger.ZeroLogTrace("Read {0} bytes: {1}", value.Length, value.Hex);
            return valueResult;
        }
        finally
        {
            bglib.BLEEventConnectionDisconnected -= OnDisconnect;
            bglib.BLEEventATTClientAttributeValue -= OnAttributeValue;
        }

        void OnDisconnect(object? sender, DisconnectedEventArgs e)
        {
            if (e.connection != currentConnection)
            {
                return;
            }

            string errorMessage = ErrorCodeConv.ToString(e.reason);
            taskCompletionSource.TrySetException(new Exception(errorMessage));
        }

        void OnAttributeValue(object? sender, AttributeValueEventArgs e)
        {
            if (e.connection != currentConnection || e.atthandle != attributeHandle)
            {
                return;
            }

            taskCompletionSource.TrySetResult(new DeviceResponse(e.value));
        }
    }

    /// <summary>
    /// Sends one write of at most one packet and waits for its confirmation. A write command
    /// completes on the module's write-command response. A write request completes on the
    /// procedure-completed event for the handle. Either way, result 0 is success and any other code
    /// becomes an error, and a disconnect of this connection fails the wait. Exceptions, including
    /// timeout and cancellation from WaitAsync, are caught and returned as a failed Result.
    /// </summary>
    internal async ValueTask<Result> InternalWriteAttributeAsync(ReadOnlyMemory<byte> data, ushort attributeHandle, TimeSpan timeout, bool useWriteCommand, CancellationToken ct)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        byte currentConnection = (byte)ConnectionHandle;
        byte[] writeAttributeCommand = useWriteCommand
            ? DeviceCommands.PrepareWriteCommand(currentConnection, attributeHandle, data)
            : DeviceCommands.PrepareWriteAttribute(currentConnection, attributeHandle, data);

        var taskCompletionSource = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            bglib.BLEEventConnectionDisconnected += OnDisconnected;
            // Only the handler for the chosen mode is attached, and the finally block checks the
            // same flag to detach the same one.
            if (useWriteCommand)
            {
                bglib.BLEResponseATTClientWriteCommand += OnWriteCommandCommited;
            }
            else
            {
                bglib.BLEEventATTClientProcedureCompleted += OnProcedureCompleted;
            }

            var commandResult = await deviceManager.ModuleConnection.SendCommandAsync(writeAttributeCommand, ct).ConfigureAwait(false);
            if (!commandResult)
            {
                // Logs both the full command bytes and the user payload to help trace rejected
                // sends.
                logger.ZeroLogError("Failed to send {0} command bytes to BLED: {1}; User data: {2}", writeAttributeCommand.Length, Convert.ToHexString(writeAttributeCommand), Convert.ToHexString(data.Span));
                return new InvalidOperationException(useWriteCommand ? "Unable to send write command to device" : "Unable to send write attribute to device", commandResult.Exception);
            }

            var result = await taskCompletionSource.Task.WaitAsync(timeout, ct).ToResult().ConfigureAwait(false);
            if (!result)
            {
                logger.ZeroLogTrace("Failed to receive bytes [{0}:{1}] sent confirmation", data.Span.Length, Convert.ToHexString(data.Span));
                return new InvalidOperationException("Failed to send data to BLE-device", result.Exception);
            }

            logger.ZeroLogTrace(useWriteCommand ? "Written [{0}:{1}] bytes using: write command" : "Written [{0}:{1}] bytes using: write attribute", data.Span.Length, Convert.ToHexString(data.Span));
            return Result.Ok();
        }
        catch (Exception ex)
        {
            logger.ZeroLogTrace(ex, "Unable to write to attribute");
            return ex;
        }
        finally
        {
            bglib.BLEEventConnectionDisconnected -= OnDisconnected;
            if (useWriteCommand)
            {
                bglib.BLEResponseATTClientWriteCommand -= OnWriteCommandCommited;
            }
            else
            {
                bglib.BLEEventATTClientProcedureCompleted -= OnProcedureCompleted;
            }
        }

        void OnDisconnected(object? sender, DisconnectedEventArgs e)
        {
            if (e.connection != currentConnection)
            {
                return;
            }

            string errorMessage = ErrorCodeConv.ToString(e.reason);
            taskCompletionSource.TrySetException(new Exception(errorMessage));
        }

        void OnProcedureCompleted(object? sender, ProcedureCompletedEventArgs e)
        {
            // Matches the characteristic handle as well as the connection, so completion of
            // another write on the same connection is not taken for this one.
            if (e.connection != currentConnection || e.chrhandle != attributeHandle)
            {
                return;
            }

            if (e.result == 0)
            {
                taskCompletionSource.TrySetResult();
                return;
            }

            string errorMessage = ErrorCodeConv.ToString(e.result);
            taskCompletionSource.TrySetException(new InvalidOperationException(errorMessage));
        }

        void OnWriteCommandCommited(object? sender, WriteCommandEventArgs e)
        {
            // Only the connection is compared here; the handle is not checked.
            if (e.connection != currentConnection)
            {
                return;
            }

            if (e.result == 0)
            {
                taskCompletionSource.TrySetResult();
                return;
            }

            string errorMessage = ErrorCodeConv.ToString(e.result);
            taskCompletionSource.TrySetException(new InvalidOperationException(errorMessage));
        }
    }

    /// <summary>
    /// Writes the CCC descriptor at the characteristic's CccNativeHandle with the none, notify or
    /// indicate value. Only after the write is confirmed does it record the new state on the handle
    /// object, which later IsNotifying and IsIndicating checks read. SkipLocalsInit stops locals
    /// from being zero-initialized.
    /// </summary>
    [SkipLocalsInit]
    internal async ValueTask<Result> InitCharacteristicAsync(CharacteristicHandle handle, CccValue ccc, CancellationToken cancellationToken)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        byte[]? data = null;
        // OperationTimeout is used here instead of a caller timeout, so every CCC change is
        // limited to 3500 ms per packet.
        var operationTimeout = TimeSpan.FromMilliseconds(OperationTimeout);
        if (ccc == CccValue.None)
        {
            data = BledConstants.CccValueNone;
        }
        else if (ccc == CccValue.Notify)
        {
            data = BledConstants.CccValueNotification;
        }
        else if (ccc == CccValue.Indicate)
        {
            data = BledConstants.CccValueIndication;
        }
        else
        {
            // Any CccValue other than the three mapped ones is rejected before anything is sent.
            return new InvalidOperationException("Invalid value for Client Characteristic Control");
        }

        if (!await WriteToAttributeAsync(data, handle.CccNativeHandle, operationTimeout, false, cancellationToken).ConfigureAwait(false))
        {
            return new InvalidOperationException($"Failed to set Client Characteristic Control for [{handle.Type}] characteristic");
        }

        // Updated only on success. A failed write leaves the cached state as it was, so callers
        // will retry the switch next time.
        handle.Ccc = ccc;
        return Result.Ok();
    }

    /// <summary>
    /// Detaches the long-lived attribute handler, removes all data streams and disposes the
    /// constructor's subscriptions. It sends no disconnect command and does not change the
    /// connection handle.
    /// </summary>
    private void OnDisposing(bool disposing)
    {
        bglib.BLEEventATTClientAttributeValue -= OnATTClientAttributeValue;

        dataStreamEventSource.UnregisterAll();
        disposables.Dispose();
    }

    /// <summary>
    /// Sends the connect command for this address and address type, then waits for the connection
    /// status event. The wait depends only on the token, so the caller supplies the time limit;
    /// ConnectAsync does this with cts2.
    /// </summary>
    private async ValueTask<Result> TryConnectAsync(CancellationToken ct)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        var taskCompletionSource = new TaskCompletionSource<StatusEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The numeric arguments are passed to DeviceCommands.PrepareConnectCommand unchanged.
        var connectCommand = DeviceCommands.PrepareConnectCommand(Address, addressType, 6, 60, 400, 0);
        try
        {
            // Status events are matched by address rather than by connection id, because the id is
            // not known until this event supplies it.
            bglib.BLEEventConnectionStatus += OnConnectionOptionalState;
            var sendCommandResult = await deviceManager.ModuleConnection.SendCommandAsync(connectCommand, ct).ConfigureAwait(false);
            if (!sendCommandResult)
            {
                return new InvalidOperationException("Unable to send connection command to device", sendCommandResult.Exception);
            }

            var connectionStateResult = await taskCompletionSource.Task.WaitAsync(ct).ToResult().ConfigureAwait(false);
            if (!connectionStateResult)
            {
                return new InvalidOperationException("Unable to connect to device", connectionStateResult.Exception);
            }

            StatusEventArgs connectionState = connectionStateResult.Value;
            logger?.ZeroLogTrace("DEVICE: Connected at [{0}] with Handle={1}, Interval={2}, Timeout={3}, Latency={4}", Convert.ToHexString(connectionState.address), connectionState.connection, connectionState.conn_interval, connectionState.timeout, connectionState.latency);
            // The only place that sets a valid connection handle.
            ConnectionHandle = connectionState.connection;
            return Result.Ok();
        }
        finally
        {
            bglib.BLEEventConnectionStatus -= OnConnectionOptionalState;
        }

        // The first status event for this address settles the attempt. Bits 0 and 2 must both be set (mask 5), so
        // flags 0x05 or 0x07 succeed, while 0x01 fails.
        void OnConnectionOptionalState(object? sender, StatusEventArgs e)
        {
            if (!BluegigaHelper.ToPhysicalAddress(e.address).Equals(Address))
            {
                return;
            }

            if ((e.flags & 5) == 5)
            {
                taskCompletionSource.TrySetResult(e);
            }
            else
            {
                taskCompletionSource.TrySetException(new Exception($"Couldn't connect to address: {e.address}"));
            }
        }
    }

    /// <summary>
    /// Discovers characteristics on the current connection with a 5 s limit linked to the caller's
    /// token. Discovery that completes still fails unless the cache reports the minimal set of
    /// services needed to work with the device.
    /// </summary>
    private async Task<Result> DiscoverServicesAsync(CancellationToken ct)
    {
        if (IsDisposed)
        {
            return new ObjectDisposedException(nameof(BluegigaLowLevelDevice));
        }

        byte currentConnection = (byte)ConnectionHandle;

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(ct, CancellationToken.None);
        cancellationTokenSource.CancelAfter(DefaultDiscoveryTimeoutTimeSpan);

        var discoverResult = await characteristicsCache.DiscoverCharacteristicsAsync(currentConnection, cancellationTokenSource.Token).ConfigureAwait(false);
        if (!discoverResult)
        {
            return new InvalidOperationException("Unable to discover device characteristics", discoverResult.Exception);
        }

        return characteristicsCache.HasMinimalServicesAvailable() ? Result.Ok() : new InvalidOperationException("Unable to get minimal services to work with device");
    }

    /// <summary>
    /// Runs for every attribute value event on the shared BGLib instance. It forwards to the data
    /// streams only payloads from this device's live connection whose handle is the discovered TX
    /// characteristic. Events for other devices or other characteristics return early.
    /// </summary>
    private void OnATTClientAttributeValue(object? sender, AttributeValueEventArgs e)
    {
        if (e.connection != (byte)ConnectionHandle || !IsConnected)
        {
            return;
        }

        // The TX handle is looked up on every event, so it reflects the cache as filled by the
        // latest discovery.
        OptionalValue<CharacteristicHandle> txCharacteristicValue = characteristicsCache.Select(CharacteristicType.Tx);
        if (!txCharacteristicValue.HasValue)
        {
            return;
        }

        CharacteristicHandle txCharacteristic = txCharacteristicValue.Value;
        if (!txCharacteristic.IsValid || !txCharacteristic.Discovered)
        {
            return;
        }

        if (e.atthandle != txCharacteristic.Handle)
        {
            return;
        }

        byte[] buffer = e.value;
        // Checking the level first avoids building the hex string when debug logging is off.
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.ZeroLogDebug("{0} bytes received: {1}", buffer.Length, Convert.ToHexString(buffer));
        }

        dataStreamEventSource.Trigger(buffer);
    }

    /// <summary>
    /// Builds an observable that attaches its own BGLib handler for each subscription. Disposing
    /// the subscription detaches the handler and then completes the observer. Each event is
    /// filtered by live connection and by the discovered handle of the given characteristic type,
    /// then passed through the converter. The handle is looked up per event, so subscribing before
    /// discovery still works once the cache is filled.
    /// </summary>
    private IObservable<TValue> OnATTClientAttributeValueListen<TValue>(CharacteristicType type, Func<byte[], TValue> converter)
    {
        return Observable.Create<TValue>(
            obs =>
            {
                bglib.BLEEventATTClientAttributeValue += ProcessValue;
                return Disposable.Create(() =>
                {
                    bglib.BLEEventATTClientAttributeValue -= ProcessValue;
                    // Completion is signalled from the disposal itself, so an operator like
                    // CombineLatest above sees completion when its subscription is torn down.
                    obs.OnCompleted();
                });

                void ProcessValue(object? sender, AttributeValueEventArgs e)
                {
                    if (e.connection != (byte)ConnectionHandle || !IsConnected)
                    {
                        return;
                    }

                    OptionalValue<CharacteristicHandle> characteristicValue = characteristicsCache.Select(type);
                    if (!characteristicValue.HasValue)
                    {
                        return;
                    }

                    CharacteristicHandle characteristic = characteristicValue.Value;
                    if (!characteristic.IsValid || !characteristic.Discovered)
                    {
                        return;
                    }

                    if (e.atthandle != characteristic.Handle)
                    {
                        return;
                    }

                    // The converter receives the raw value array. The converters in the
                    // constructor read index 0, so they expect at least one byte.
                    obs.OnNext(converter(e.value));
                }
            });
    }
}
