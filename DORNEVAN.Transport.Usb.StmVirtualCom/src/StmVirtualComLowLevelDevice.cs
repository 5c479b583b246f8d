/*
 * Wraps one serial port as a low-level device. Its connection state is the port's open state, and
 * connecting or disconnecting opens or closes the port. Outgoing data is cut into packets that are
 * written one by one, each with its own timeout. Quality of signal is not measured; it is derived
 * by polling the open state. The address comes from the port name, and the device disposes the
 * communication object it is given.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Threading;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Reactive;
using Author.GlobalConf;
using Microsoft.Extensions.Logging;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text;

// ReSharper disable InconsistentNaming

namespace DORNEVAN.Transport.Usb.StmVirtualCom;

#pragma warning disable CA2213
#pragma warning disable CA1815

internal sealed class StmVirtualComLowLevelDevice : ILowLevelDevice
{
    /// <summary>
    /// Limit passed to Packetize, so a payload longer than this goes out in several writes.
    /// </summary>
    private const Int32 AttMaximumTransmissionUnit = 256;

    private readonly StmVirtualComLowLevelDeviceManager deviceManager;
    private readonly IAsyncCommunication asyncCommunication;
    private readonly ILogger<StmVirtualComLowLevelDevice>? logger;
    private readonly CompositeDisposable disposables;
    private readonly String portName;

    public Boolean HasVariableRateQualityOfSignal => false;
    public Boolean HasRSSIQualityOfSignal => false;
    public Boolean HasPseudoPhysicalAddress => true;
    public SByte InitialQualityOfSignal { get; }
    public SByte MinimalQualityOfSignal => 0;
    public SByte MaximalQualityOfSignal => 100;
    public SByte OfflineQualityOfSignal => 0;
    public PhysicalAddress Address { get; }
    public PHY_IFACE DeviceType => PHY_IFACE.PHY_USB;
    public Boolean RequiresByteStuffing => true;
    public IAdvertisingDataService AdvertisingData { get; } = new StmVirtualComAdvertisingDataService();
    public Boolean IsConnected
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => asyncCommunication.IsOpened;
    }
    public Boolean IsDisposed { get; private set; }
    public ILowLevelDeviceManager Manager => deviceManager;
    public IObservable<SByte> QualityOfSignal { get; }

    public StmVirtualComLowLevelDevice(StmVirtualComLowLevelDeviceManager deviceManager,
                                       IAsyncCommunication? asyncCommunication,
                                       ILogger<StmVirtualComLowLevelDevice>? logger)
    {
        this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
        this.asyncCommunication = asyncCommunication ?? throw new ArgumentNullException(nameof(asyncCommunication));
        this.logger = logger;
        // A null port name also throws, so the log messages have a name to show.
        this.portName = asyncCommunication?.Port.Name ?? throw new ArgumentNullException(nameof(asyncCommunication));
        disposables = new CompositeDisposable();
        // Built the same way as the key the manager uses to skip ports it has already turned into
        // devices.
        Address = StmVirtualComHelper.ToPhysicalAddress(asyncCommunication.Port);
        InitialQualityOfSignal = MinimalQualityOfSignal;

        #region Quality of Signal monitoring

        // Cold stream: each subscriber gets its own timer that fires at once and then every 1.5 s,
        // emitting 100 while the port is open and 0 otherwise.
        this.QualityOfSignal = Observable.Create<SByte>(obs =>
        {
            var disposable = Observable.Timer(DateTimeOffset.UtcNow, TimeSpan.FromMilliseconds(1500))
                                       .Subscribe(_ =>
                                        {
                                            if (IsConnected) { obs.OnNext(MaximalQualityOfSignal); }
                                            else { obs.OnNext(OfflineQualityOfSignal); }
                                        });

            // Unsubscribing completes the observer first and then stops that subscriber's timer.
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                disposable.Dispose();
            });
        });

        #endregion
    }

    public void Dispose()
    {
        // A second call returns early, so the communication object is disposed once.
        if (IsDisposed) { return; }
        OnDisposing(true);
        IsDisposed = true;
        System.GC.SuppressFinalize(this);
    }

    public void RegisterDataStream(IDataStream dataStream) =>
        asyncCommunication.RegisterDataStream(dataStream);

    public void UnregisterDataStream(IDataStream dataStream) =>
        asyncCommunication.UnregisterDataStream(dataStream);

    public ValueTask<Result> ConnectAsync(CancellationToken cancellationToken)
    {
        // An open port counts as success without reopening, and a cancelled token gives a
        // Cancelled result instead of an exception.
        if (IsConnected) { return Result.Ok(); }
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled("Connection procedure has been cancelled", cancellationToken);
        }

        this.logger?.ZeroLogDebug("Opening port [{0}]...", portName);
        return this.asyncCommunication.OpenAsync(cancellationToken);
    }

    public ValueTask<Result> DisconnectAsync()
    {
        // Closing a port that is already closed is reported as success.
        if (!IsConnected)
        {
            this.logger?.ZeroLogTrace("Port [{0}] already closed", portName);
            return Result.Ok();
        }
        this.logger?.ZeroLogDebug("Closing port [{0}]", portName);
        return IsConnected
            ? this.asyncCommunication.CloseAsync().ToResult()
            : Result.Ok();
    }

    public async ValueTask<Result> PushToUARTAsync(DeviceData data,
                                                   Boolean hdlcProtocolRequired,
                                                   TimeSpan timeout,
                                                   CancellationToken ct)
    {
        // Both early exits return the exception as the failed Result rather than throwing it.
        if (ct.IsCancellationRequested) { return new OperationCanceledException(ct); }
        if (data.IsEmpty) { return new InvalidOperationException("Unable to send empty data"); }

        foreach (var packet in data.AsReadOnlyMemory().Packetize(AttMaximumTransmissionUnit))
        {
            // Each packet gets a fresh linked source, so the timeout limits every write on its
            // own. With three packets and a 2 s timeout, the whole send may take about 6 s.
            // Cancelling ct still stops whichever write is pending.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            cts.CancelAfter(timeout);

            // The first failed write ends the loop, and packets sent before it stay sent. The
            // error message carries the failing packet's Index.
            if (!await this.asyncCommunication.WriteAsync(packet, cts.Token))
            {
                return new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, SendErrorMessages.SendError, packet.Index));
            }
        }
        return Result.Ok();
    }

    private void OnDisposing(Boolean disposing)
    {
        // Releases the owned communication object, then the local disposables.
        this.asyncCommunication.DisposeAsync();
        this.disposables.Dispose();
    }
}

internal static class SendErrorMessages
{
    /// <summary>
    /// The template is parsed once and reused for every failure message; {0} receives the packet
    /// index.
    /// </summary>
    public static CompositeFormat SendError =
        CompositeFormat.Parse("Failed to send data packet [{0}] to device");
}
