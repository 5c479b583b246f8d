/*
 * Wraps one serial port connection as a low-level device for the transport layer. The constructor
 * routes the port's received bytes into UARTResponse and polls the connection state into a
 * signal-quality stream of 0 or 100. It also turns every port status other than Launched into a
 * disconnect reason on Disconnected. ConnectAsync and DisconnectAsync open and close the port, and
 * PushToUARTAsync writes data in packets. Dispose completes Disconnected and releases the port and
 * every subscription held in the shared disposables bag. Service reads and special services are
 * not offered over this link.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using Author.GlobalConf;
using System.Net.NetworkInformation;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Transport.Usb.StmVirtualCom;

internal class StmVirtualComLowLevelDevice : ILowLevelDevice
{
    /// <summary>
    /// Packet size limit that PushToUARTAsync passes to the packet iterator.
    /// </summary>
    const int AttMaximumTransmissionUnit = 256;
    readonly StmVirtualComLowLevelDeviceManager deviceManager;
    readonly IAsyncCommunication asyncCommunication;
    readonly ILogger<StmVirtualComLowLevelDevice> logger;
    /// <summary>
    /// Holds the published received-bytes connection, the Disconnected connection and the status
    /// subscription, so all of them end together in OnDisposing.
    /// </summary>
    readonly CompositeDisposable disposables;
    readonly Subject<DeviceDisconnectReason> deviceDisconnectedObservable;
    readonly string portName;

    public bool HasVariableRateQualityOfSignal => false;

    public bool HasRSSIQualityOfSignal => false;
    /// <summary>
    /// True because Address comes from the port name rather than from the hardware.
    /// </summary>
    public bool HasPseudoPhysicalAddress => true;

    public sbyte InitialQualityOfSignal { get; }

    public sbyte MinimalQualityOfSignal => 0;

    public sbyte MaximalQualityOfSignal => 100;

    public sbyte OfflineQualityOfSignal => 0;

    public PhysicalAddress Address { get; }

    public PHY_IFACE_TYPE DeviceType => PHY_IFACE_TYPE.USB;

    public bool RequiresByteStuffing => true;

    /// <summary>
    /// Reads the port's open flag on every call, so it reflects the port at that moment.
    /// ConnectAsync, DisconnectAsync and the quality poll all depend on it.
    /// </summary>
    public bool IsConnected
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => asyncCommunication.IsOpened;
    }

    public bool ServicesDiscovered => true;

    public bool IsDisposed { get; private set; }
    public ILowLevelDeviceManager Manager => deviceManager;

    public IObservable<DeviceDisconnectReason> Disconnected => deviceDisconnectedObservable;
    public IObservable<bool> DeviceServicesDiscovered => Observable.Return(true);

    public IObservable<sbyte> QualityOfSignal { get; }

    public IObservable<byte[]> UARTResponse { get; }
    public IAdvertisingDataService AdvertisingData { get; } = new StmVirtualComAdvertisingDataService();
    public StmVirtualComLowLevelDevice(StmVirtualComLowLevelDeviceManager deviceManager, IAsyncCommunication asyncCommunication, ILogger<StmVirtualComLowLevelDevice> logger)
    {
        this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
        this.asyncCommunication = asyncCommunication ?? throw new ArgumentNullException(nameof(asyncCommunication));
        this.logger = logger;
        this.portName = asyncCommunication?.Port.Name ?? throw new ArgumentNullException(nameof(asyncCommunication));
        this.disposables = new CompositeDisposable();

        this.Address = asyncCommunication.Port.ToPhysicalAddress();
        InitialQualityOfSignal = MinimalQualityOfSignal;

        // Each subscriber gets its own timer, which fires at once and then every 1500 ms. It emits
        // 100 while the port is open and 0 otherwise. Unsubscribing completes that observer and
        // stops its timer.
        QualityOfSignal = Observable.Create<sbyte>(obs =>
        {
            var disposable = Observable.Timer(DateTimeOffset.UtcNow, TimeSpan.FromMilliseconds(1500))
                                      .Subscribe(_ =>
                                      {
                                          if (IsConnected)
                                              obs.OnNext(MaximalQualityOfSignal);
                                          else
                                              obs.OnNext(OfflineQualityOfSignal);
                                      });

            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                disposable.Dispose();
            });
        });

        // Publish shares one subscription to the port's received bytes among all UARTResponse
        // subscribers. It is connected here, so bytes flow before anyone subscribes, and the
        // connection is kept with the disposables.
        UARTResponse = asyncCommunication
                                .ReceivedBytes
                                .Publish()
                                .Connect(disposables);

        deviceDisconnectedObservable = new Subject<DeviceDisconnectReason>();
        deviceDisconnectedObservable
                    .Publish()
                    .Connect(disposables);

        // Every status except Launched is reported as a disconnect. Closed and Shutdown map to
        // ManualOrPeer, DisconnectedByOs to DisconnectedByOS, Faulted to BleFault, and any other
        // value to Unknown.
        asyncCommunication.Status
                    .Where(e => e != ConnectionState.Launched)
                    .Select(e =>
                    {
                        return e switch
                        {
                            ConnectionState.Closed => DeviceDisconnectReason.ManualOrPeer,
                            ConnectionState.Shutdown => DeviceDisconnectReason.ManualOrPeer,
                            ConnectionState.DisconnectedByOs => DeviceDisconnectReason.DisconnectedByOS,
                            ConnectionState.Faulted => DeviceDisconnectReason.BleFault,
                            _ => DeviceDisconnectReason.Unknown
                        };
                    })
                    .SubscribeSafe(deviceDisconnectedObservable)
                    .DisposeWith(disposables);
    }

    /// <summary>
    /// Repeat calls return early, and the flag is set only after OnDisposing has run.
    /// </summary>
    public void Dispose()
    {
        if (IsDisposed)
            return;

        OnDisposing(true);
        this.IsDisposed = true;
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns Connected without reopening when the port is already open, and Cancelled when the
    /// token is cancelled before any open attempt. A failed open result gives Error, and a
    /// cancellation exception gives Cancelled. Any other exception, including the disposed-object
    /// failure rethrown from the result, gives Error.
    /// </summary>
    public async ValueTask<DeviceConnectResult> ConnectAsync(DeviceConnectionOptions connectionOptions, CancellationToken cancellationToken)
    {
        if (this.IsConnected)
            return DeviceConnectResult.Connected;

        if (cancellationToken.IsCancellationRequested)
            return DeviceConnectResult.Cancelled;

        logger?.ZeroLogDebug("Opening port [{0}]...", portName);

        try
        {
            var r = await asyncCommunication.OpenAsync(cancellationToken);
            if(r.ErrorIs<ObjectDisposedException>())
                throw r.Exception;

            if (r.IsFailed)
                return DeviceConnectResult.Error;
        }
        catch (OperationCanceledException)
        {
            return DeviceConnectResult.Cancelled;
        }
        catch (Exception)
        {
            return DeviceConnectResult.Error;
        }

        return DeviceConnectResult.Success;
    }

    /// <summary>
    /// Closes the port only if it is open. Both paths return NotConnected, and an already closed
    /// port only logs a trace message.
    /// </summary>
    public async ValueTask<DeviceDisconnectResult> DisconnectAsync()
    {
        if (!IsConnected)
        {
            logger?.ZeroLogTrace("Port [{0}] already closed", portName);
            return DeviceDisconnectResult.NotConnected;
        }

        logger?.ZeroLogDebug("Closinng port [{0}]", portName);

        if (IsConnected)
        {
            await asyncCommunication.CloseAsync();
        }

        return DeviceDisconnectResult.NotConnected;
    }

    /// <summary>
    /// Empty data returns false without writing anything. Otherwise the iterator splits the data
    /// into packets bounded by AttMaximumTransmissionUnit, and each packet is written in order. The
    /// first failed write returns false and the remaining packets are not sent, so part of the
    /// message may already have gone out.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization)]
    [SkipLocalsInit]
    public async ValueTask<bool> PushToUARTAsync(ReadOnlyMemory<byte> data, int timeout, CancellationToken ct)
    {
        if (data.IsEmpty) return false;

        var packets = new MemoryBufferPacketIterator(data, AttMaximumTransmissionUnit);
        var packet = packets.Next();
        while (packet.IsValid)
        {
            var chunk = packet.Chunk;
            Result result = await asyncCommunication.WriteAsync(chunk, ct);
            if (!result) return false;

            packet = packets.Next();
        }

        return true;
    }

    /// <summary>
    /// Always completes with an empty array, whatever service type is asked for.
    /// </summary>
    public ValueTask<byte[]> PullFromServiceAsync(DataServiceType discoveredServiceType, int timeout, CancellationToken ct)
    {
        return new ValueTask<byte[]>(Array.Empty<byte>());
    }

    /// <summary>
    /// Every special service is answered with a NotSupported result.
    /// </summary>
    public ValueTask<Result> RunSpecialService(DeviceServiceType service, CancellationToken ct)
    {
        return new ValueTask<Result>(Result.NotSupported("Service not supported"));
    }

    /// <summary>
    /// Completes Disconnected first, so subscribers see completion before the port and the
    /// subscriptions are released. The port's DisposeAsync is started but not awaited.
    /// </summary>
    void OnDisposing(bool disposing)
    {
        deviceDisconnectedObservable.OnCompleted();

        this.asyncCommunication?.DisposeAsync();
        this.disposables.Dispose();
    }
}
