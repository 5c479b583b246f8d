/*
 * Implements a CAN-attached low-level device that carries IWM-framed messages over a serial port
 * in both directions, split into standard CAN frames. Incoming frames arrive through the events
 * parser, are filtered and queued in a concurrent queue, and are pulled back out by a spin-polling
 * wait that every receive path shares. SendAsync and WaitAsync run a flow-controlled exchange: a
 * head frame announces the total size, the receiving side answers with response frames that grant
 * a block of packets, and data frames of up to six user bytes follow. A busy flag is set for the
 * length of each exchange and reset on each failure or success exit. Speed discovery on connect,
 * and on request, updates the current speed through the same parser.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Collections;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Threading;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport.Can.CanProg.Internal;
using DORNEVAN.Transport.Can.CanProg.Internal.Commands;
using DORNEVAN.Transport.Can.CanProg.IWM;
using DORNEVAN.Transport.Extensions;
using Author.GlobalConf;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.IO;
using System.Net.NetworkInformation;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using JALTENIX.Client.Igla.Internal.Peripherals.Utils;
using Unsafe = System.Runtime.CompilerServices.Unsafe;

namespace DORNEVAN.Transport.Can.CanProg;

internal sealed class CanProgLowLevelDevice : ILowLevelDevice, System.IDisposable, DORNEVAN.Transport.Extensions.ICanDeviceSpeedExtension
{
    /// <summary>
    /// Data frames (the head and the payload packets) always travel on this ID, whichever side is
    /// sending; SendAsync sends on it and WaitAsync requires it on incoming frames.
    /// </summary>
    private const uint RequestCanId = 0x7E0;
    /// <summary>
    /// Flow-control responses (ready-to-receive, pause, interrupt) always travel on this ID:
    /// SendAsync expects them from the peer and WaitAsync emits them.
    /// </summary>
    private const uint ResponseCanId = 0x7E8;
    /// <summary>
    /// Maximum user bytes carried per data frame after the data preamble. Packet counts are the
    /// ceiling of payload size divided by this value.
    /// </summary>
    private const int FrameUserDataMaxSize = 6;

    private readonly Microsoft.Extensions.Logging.ILogger<CanProgLowLevelDevice> logger;
    private readonly DataStreamEventSource dataStreamEventSource = new DataStreamEventSource();
    private readonly CompositeDisposable disposables;
    private readonly IAsyncCommunication asyncCommunication;
    private readonly DORNEVAN.Transport.Can.CanProg.Internal.EventsParser eventsParser;
    private readonly CanProgLowLevelDeviceManager deviceManager;
    /// <summary>
    /// Filled by OnCommunicationDataReceived on the parser's callback and drained by
    /// WaitNextDataFromDeviceAsync; frames are consumed strictly in arrival order.
    /// </summary>
    private readonly ConcurrentQueue<StmCanFrame> dataChannel;
    /// <summary>
    /// Set while a send or receive exchange is in progress and reset on every return path of
    /// SendAsync and WaitAsync after it was set.
    /// </summary>
    private readonly SafeFlag isDeviceBusy = new SafeFlag(false);
    private CanSpeed am;
    public IAdvertisingDataService AdvertisingData { get; } = new CanProgAdvertisingDataService();

    public bool HasVariableRateQualityOfSignal => false;

    public bool HasRSSIQualityOfSignal => false;

    public bool HasPseudoPhysicalAddress => true;

    public sbyte InitialQualityOfSignal { get; }

    public sbyte MinimalQualityOfSignal => 0;

    public sbyte MaximalQualityOfSignal => 100;

    public sbyte OfflineQualityOfSignal => 0;

    public PhysicalAddress Address { get; }

    public PHY_IFACE DeviceType => PHY_IFACE.IFACE_CAN;
    public bool RequiresByteStuffing => false;

    public CanSpeed CurrentSpeed
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => am;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set => am = value;
    }

    public bool IsConnected
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => asyncCommunication.IsOpened;
    }

    public bool IsDisposed { get; private set; }

    public ILowLevelDeviceManager Manager => deviceManager;

    public IObservable<sbyte> QualityOfSignal { get; }

    public CanProgLowLevelDevice(
        CanProgLowLevelDeviceManager deviceManager,
        IAsyncCommunication asyncCommunication,
        DORNEVAN.Transport.Can.CanProg.Internal.EventsParser eventsParser,
        Microsoft.Extensions.Logging.ILogger<CanProgLowLevelDevice> logger)
    {
        this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
        this.asyncCommunication = asyncCommunication ?? throw new ArgumentNullException(nameof(asyncCommunication));
        this.eventsParser = eventsParser ?? throw new ArgumentNullException(nameof(eventsParser));
        this.dataChannel = new ConcurrentQueue<StmCanFrame>();
        this.disposables = new CompositeDisposable();
        // The physical address is derived from the port, so it is fixed for the lifetime of the
        // device.
        Address = CanProgHelper.ToPhysicalAddress(asyncCommunication.Port);
        this.logger = logger;
        InitialQualityOfSignal = MinimalQualityOfSignal;
        // Observable.Create is cold: each subscriber gets its own timer, which fires immediately
        // and then every 1500 ms.
        QualityOfSignal = Observable.Create<sbyte>(obs =>
        {
            var disposable = Observable.Timer(DateTimeOffset.UtcNow, TimeSpan.FromMilliseconds(1500))
                .Subscribe(_ =>
                {
                    // Emits the maximal value (100) while the port is open and the offline value
                    // (0) otherwise; there are no intermediate levels.
                    if (IsConnected)
                    {
                        obs.OnNext((sbyte)MaximalQualityOfSignal);
                        return;
                    }

                    obs.OnNext((sbyte)OfflineQualityOfSignal);
                });
            // Disposing a subscription completes that observer before stopping its timer.
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                disposable.Dispose();
            });
        });
        // These subscriptions keep this instance reachable from the parser. Both handlers run on
        // the parser's thread and only touch the speed field and the queue.
        this.eventsParser.SpeedReceived += OnCanSpeedReceived;
        this.eventsParser.MessageReceived += OnCommunicationDataReceived;
    }

    public void Dispose()
    {
        // Repeated calls are no-ops, because IsDisposed is only set after the first teardown.
        if (IsDisposed)
            return;
        OnDisposing(true);
        IsDisposed = true;
        GC.SuppressFinalize(this);
    }

    public void RegisterDataStream(IDataStream dataStream)
    {
        dataStreamEventSource.Register(dataStream);
    }

    public void UnregisterDataStream(IDataStream dataStream)
    {
        dataStreamEventSource.Unregister(dataStream);
    }

    public async ValueTask<Result> ConnectAsync(CancellationToken cancellationToken)
    {
        // An already-open port short-circuits, so speed discovery is not repeated.
        if (IsConnected)
            return Result.Ok();
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException("Connection procedure has been cancelled", cancellationToken);
        logger?.ZeroLogDebug("Opening port [{0}]...", asyncCommunication.Port.Name);
        var connectionResult = await asyncCommunication.OpenAsync(cancellationToken);
        if (!connectionResult)
            return new InvalidOperationException("Failed to open connection to CAN device", connectionResult.Exception);

        // The true flag is passed only on this initial discovery; DiscoverCanSpeedAsync passes
        // false.
        var initialSpeedDiscoverer = new DeviceSpeedDiscoverer(asyncCommunication, eventsParser, true, logger);
        // The linked source caps discovery at 15 seconds while still honouring the caller's token.
        // Either source firing surfaces as the cancellation branch below.
        using var localCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, CancellationToken.None);
        localCancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(15));
        var speedDiscoveryResult = await initialSpeedDiscoverer.DiscoverAsync(localCancellationTokenSource.Token).FreeContext();
        // The port is closed on any discovery failure before the error is classified, so a failed
        // connect never leaves the port open.
        if (speedDiscoveryResult.IsFailed)
            await asyncCommunication.CloseAsync();
        if (speedDiscoveryResult.ErrorIs<OperationCanceledException>())
            return new OperationCanceledException("Connection procedure has been cancelled while discovering speed", cancellationToken);
        if (speedDiscoveryResult.IsFailed)
            return new InvalidOperationException("Failed to discover speed properly because of error", speedDiscoveryResult.Exception);

        return Result.Ok();
    }

    public ValueTask<Result> DisconnectAsync()
    {
        if (!IsConnected)
        {
            logger?.ZeroLogTrace("Port [{0}] already closed", asyncCommunication.Port.Name);
            return new ValueTask<Result>(Result.Ok());
        }

        logger?.ZeroLogDebug("Closinng port [{0}]", asyncCommunication.Port.Name);
        // The close task is converted to a Result without awaiting here; the caller's await
        // observes completion.
        if (IsConnected)
            return asyncCommunication.CloseAsync().ToResult();
        return new ValueTask<Result>(Result.Ok());
    }
    /// <summary>
    /// Performs one request/reply round trip. The reply is not returned: WaitAsync delivers it to
    /// the registered data streams, and the same timeout applies separately to the send and to the
    /// receive.
    /// </summary>
    public async ValueTask<Result> PushToUARTAsync(DeviceData data, bool hdlcProtocolRequired, TimeSpan timeout, CancellationToken ct)
    {
        if (ct.IsCancellationRequested) return new OperationCanceledException(ct);
        if (data.IsEmpty) return new InvalidOperationException("Unable to send empty data to device");
            Result sendResult = await SendAsync(data.AsReadOnlyMemory(), timeout, ct);
            if (!sendResult)
            {
                logger?.ZeroLogError(sendResult.Exception, "Unable to push to UART");
                return new InvalidOperationException("Unable to push to UART", sendResult.Exception);
            }
            Result receiveResult = await WaitAsync(timeout, ct);
            if (!receiveResult)
            {
                logger?.ZeroLogError(receiveResult.Exception, "Unable to receive data from UART");
                return new InvalidOperationException("Unable to receive data from UART", receiveResult.Exception);
            }
        return Result.Ok();
    }

    public async ValueTask<Result> DiscoverCanSpeedAsync(CancellationToken cancellationToken)
    {
        // Unlike ConnectAsync, this neither opens nor closes the port; on failure only the
        // exception is carried over.
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);
        var speedDiscoverer = new DeviceSpeedDiscoverer(asyncCommunication, eventsParser, false, logger);
        var speedDiscoveryResult = await speedDiscoverer.DiscoverAsync(cancellationToken).FreeContext();
        return speedDiscoveryResult.IsSuccess ? Result.Ok() : Result.Error(speedDiscoveryResult.Exception);
    }

    private void OnDisposing(bool disposing)
    {
        dataStreamEventSource.UnregisterAll();
        // The returned task is discarded, so Dispose returns before the port has finished closing.
        _ = asyncCommunication.DisposeAsync();
        disposables.Dispose();
    }

    /// <summary>
    /// Sends one IWM message. Step one pushes a head frame built from the workload's universal
    /// header. Step two repeats this: wait for a peer response that grants N packets, then send up
    /// to N data frames, until all packets are sent.
    /// </summary>
    public async ValueTask<Result> SendAsync(ReadOnlyMemory<byte> workload, TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);
        isDeviceBusy.Set();
        //We assume that @workload has IWM frame head + payload

        // Firstly receives request-to-send from CAN endpoint

        var head = workload.AsUniversalHeader().CreateIWMHead(workload.Length, IWMVersions.Ver20);
        // The head frame's length is the size of the IWM head struct, and it carries the total
        // length so the peer can size its buffer.
        var headFrame = StmCanFrame.FromDataStandardFrame(RequestCanId, Unsafe.SizeOf<IWMFrameHead>(), head);
        var requestToSendResult = await PushNextDataToDeviceAsync(headFrame, timeout, cancellationToken).FreeContext();
        if (requestToSendResult.IsFailed)
        {
            isDeviceBusy.Reset();
            return Result.InvalidOperation("Unable to receive request-to-send from CAN endpoint");
        }

        // The universal header bytes are already described by the head frame, so only the bytes
        // after them are split into data packets.
        var userDataMemory = workload.Slice(Author.GlobalConf.UniversalHeader.Size);
        var userPayloadSize = head.FrameAndSize.Size - Author.GlobalConf.UniversalHeader.Size;
        //Calculate overall packets count
        var overallPacketsCount = userPayloadSize > FrameUserDataMaxSize ? 
            (int)Math.Ceiling(userPayloadSize / (double)FrameUserDataMaxSize) : 1;
        var currentDataOffset = 0;
        var packetsToSend = overallPacketsCount;
        do
        {
            var readyToReceiveResult = await WaitNextDataFromDeviceAsync(timeout, cancellationToken).FreeContext();
            if (readyToReceiveResult.IsFailed)
            {
                isDeviceBusy.Reset();
                return Result.InvalidOperation("Unable to receive ready-to-receive from CAN endpoint");
            }
            var readyToReceive = readyToReceiveResult.Value;
            // Every grant must come from the peer on the response ID; a frame on any other ID
            // aborts the whole send.
            if (readyToReceive.Id != ResponseCanId)
            {
                isDeviceBusy.Reset();
                return Result.InvalidOperation("Invalid CanId received: only ResponseId allowed");
            }

            ref var response = ref readyToReceive.ToData<IWMFrameResponse>();
            // The response's Size field is the number of packets the peer accepts in this block.
            var maxPacketsPerRequest = response.Size;
            if (!response.IsFrame(FrameDefinition.Response))
            {
                isDeviceBusy.Reset();
                return Result.InvalidOperation("Invalid frame type received: only response allowed");
            }

            // An interrupt from the peer ends the exchange as cancelled rather than as an error.
            if (response.IsFlow(FrameResponseState.Interrupt))
            {
                isDeviceBusy.Reset();
                return Result.Cancelled("Cancelled by CAN endpoint");
            }

            if (response.IsFlow(FrameResponseState.PauseRequest))
            {
                // A pause request delays by the encoded time and then still honours the grant in
                // the same response; the cancellation token is not passed to this delay.
                await Task.Delay(ConvertDelayToTimeSpan(response.Time));
            }

            //Next calculate current packets count
            var currentPacketIndex = 0;
            // With 4 packets pending and a grant of 3, three are sent now and one after the next
            // grant.
            var maxPacketsToSend = packetsToSend < maxPacketsPerRequest ? packetsToSend : maxPacketsPerRequest;
            var userDataHeaderLength = Unsafe.SizeOf<IWMFrameDataOnlyPreambuleAndFrame>();
            var localPacketIndex = 0;
            while (localPacketIndex < maxPacketsToSend)
            {
                var userDataBufferSlice = userDataMemory.Slice(currentDataOffset);
                // The last packet takes whatever remains: with 20 bytes, offset 18 leaves 2.
                var userDataLength = userDataBufferSlice.Length < FrameUserDataMaxSize ? userDataBufferSlice.Length : FrameUserDataMaxSize;
                var payloadSize = userDataHeaderLength + userDataLength;
                var dataPacket = StmCanFrame.FromDataStandardFrame(RequestCanId, payloadSize, IWMInteropExtensions.CreateIWMData(currentPacketIndex, userDataBufferSlice.Span.Slice(0, userDataLength)));
                var pushResult = await PushNextDataToDeviceAsync(dataPacket, timeout, cancellationToken).FreeContext();
                if (pushResult.IsFailed)
                {
                    isDeviceBusy.Reset();
                    return Result.InvalidOperation("Unable to receive info from CAN endpoint");
                }
                currentDataOffset += userDataLength;
                currentPacketIndex++;
                localPacketIndex++;
            }
            // Only the packets sent in this block are subtracted; the loop returns to waiting for
            // another grant until none remain.
            packetsToSend -= maxPacketsToSend;
        } 
        while (packetsToSend > 0);
        isDeviceBusy.Reset();
        return Result.Ok();
    }

    /// <summary>
    /// Receives one IWM message from the peer. It takes a head frame, allocates the full buffer,
    /// then repeats: send ready-to-receive, collect the granted data frames. The buffer is then
    /// published to all registered data streams.
    /// </summary>
    public async ValueTask<Result> WaitAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);
        var receiveFrameResult = await WaitNextDataFromDeviceAsync(timeout, cancellationToken).FreeContext();
        if (receiveFrameResult.IsFailed)
        {
            isDeviceBusy.Reset();
            return Result.InvalidOperation("Unable to receive request-to-send from CAN endpoint");
        }
        isDeviceBusy.Set();
        var requestToSend = receiveFrameResult.Value;
        // An incoming message must start on the request ID, the same ID SendAsync uses for
        // outgoing data.
        if (requestToSend.Id != RequestCanId)
        {
            isDeviceBusy.Reset();
            return Result.InvalidOperation("Invalid CanId received: only RequestId allowed");
        }

        ref var head = ref requestToSend.ToData<IWMFrameHead>();
        var requestedPacketSize = head.FrameAndSize.Size;
        //Create temporary buffer for packets
        var tempBuffer = new byte[requestedPacketSize];
        tempBuffer[0] = head.Source.Value;
        tempBuffer[1] = head.Destination.Value;
        tempBuffer[2] = (byte)head.Command;
        var tempBufferPosition = 3;

        // For example, a size of 15 leaves 12 payload bytes, which are expected in ceil(12/6) = 2
        // data frames.
        var userPayloadSize = requestedPacketSize - 3;
        //Calculate overall packets count
        var overallPacketsCount = userPayloadSize > FrameUserDataMaxSize ? (int)Math.Ceiling(userPayloadSize / (double)FrameUserDataMaxSize) : 1;

        var packetsToReceive = overallPacketsCount;
        do
        {
            // Cancellation is checked only between blocks. The peer is told to stop with an
            // interrupt response before this method returns cancelled.
            if (cancellationToken.IsCancellationRequested)
            {
                var responseInterrupt = IWMInteropExtensions.CreateIWMResponseInterrupt();
                var responseInterruptFrame = StmCanFrame.FromDataStandardFrame(ResponseCanId, Unsafe.SizeOf<IWMFrameResponse>(), responseInterrupt);
                var responseInterruptResult = await PushNextDataToDeviceAsync(responseInterruptFrame, timeout, cancellationToken).FreeContext();
                if (responseInterruptResult.IsFailed)
                {
                    isDeviceBusy.Reset();
                    return Result.InvalidOperation("Failed to send control-flow (Interrupt) data to CAN endpoint");
                }
                isDeviceBusy.Reset();
                return Result.Cancelled(cancellationToken);
            }

            //Then sends ready-to-receive to CAN endpoint
            var response = IWMInteropExtensions.CreateIWMResponseReadyToReceiveNoSalt();
            var responseFrame = StmCanFrame.FromDataStandardFrame(ResponseCanId, Unsafe.SizeOf<IWMFrameResponse>(), response);
            var responseResult = await PushNextDataToDeviceAsync(responseFrame, timeout, cancellationToken).FreeContext();
            if (responseResult.IsFailed)
            {
                isDeviceBusy.Reset();
                return Result.InvalidOperation("Failed to send control-flow (RTR) data to CAN endpoint");
            }

            //Next calculate current packets count
            var currentPacketIndex = 0;
            // Receives no more than the frames still outstanding, even if the grant would allow
            // more.
            var maxPacketsToReceive = packetsToReceive < response.Size 
                ? packetsToReceive : response.Size;
            var localPacketIndex = 0;
            while (localPacketIndex < maxPacketsToReceive)
            {
                var dataFrameResult = await WaitNextDataFromDeviceAsync(timeout, cancellationToken).FreeContext();
                if (dataFrameResult.IsFailed)
                {
                    isDeviceBusy.Reset();
                    return Result.InvalidOperation("Unable to receive info from CAN endpoint");
                }
                var stmDataFrame = dataFrameResult.Value;
                if (stmDataFrame.Id != RequestCanId)
                {
                    isDeviceBusy.Reset();
                    return Result.InvalidOperation("Invalid CanId received: only RequestId allowed");
                }
                ref var dataFrame = ref stmDataFrame.ToData<IWMFrameData>();
                // The user byte count is the frame length minus the data preamble, so a short
                // final frame contributes only its real bytes.
                var dataSize = (int)stmDataFrame.Length - Unsafe.SizeOf<IWMFrameDataOnlyPreambuleAndFrame>();
                var freeTempBuffer = tempBuffer.AsSpan(tempBufferPosition);
                // Rejects any frame that would write past the size announced in the head, so the
                // buffer cannot be overrun by a peer that sends extra data.
                if (freeTempBuffer.Length < dataSize)
                {
                    isDeviceBusy.Reset();
                    return Result.InvalidOperation($"Device returned more data than requested at the first time; allottted free space: [{freeTempBuffer.Length}]; response: [{dataSize}]");
                }
                var tmpData = dataFrame.UserBytes;
                tmpData.Slice(0, dataSize).CopyTo(freeTempBuffer.Slice(0, dataSize));
                tempBufferPosition += dataSize;
                currentPacketIndex++;
                localPacketIndex++;
            }
            packetsToReceive -= maxPacketsToReceive;
        } 
        while (packetsToReceive > 0);

        isDeviceBusy.Reset();

        // Streams receive the whole reassembled message, header bytes included, only after every
        // packet has arrived.
        dataStreamEventSource.Trigger(tempBuffer);

        return Result.Ok();
    }

    private ValueTask<Result> PushNextDataToDeviceAsync(
        StmCanFrame workload,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new ValueTask<Result>(Result.Cancelled(cancellationToken));

        // A new command object is created for each frame. Its result decides whether the caller's
        // exchange goes on.
        var fixedSpeedCommand = new CanMessageCommand(asyncCommunication, eventsParser, logger);
        return fixedSpeedCommand.ExecuteAsync(workload, timeout, cancellationToken);
    }

    /// <summary>
    /// Spins on the calling thread until a queued frame appears or the timeout or caller token
    /// fires, so the returned ValueTask is always already completed. A frame queued before the call
    /// is returned at once.
    /// </summary>
    private ValueTask<Result<StmCanFrame>> WaitNextDataFromDeviceAsync(
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new ValueTask<Result<StmCanFrame>>(Result.Cancelled<StmCanFrame>(cancellationToken));

        // Fails fast when the port is not open instead of spinning until the timeout.
        if (asyncCommunication.CurrentConnectionState != ConnectionState.Open)
            return new ValueTask<Result<StmCanFrame>>(Result.InvalidOperation<StmCanFrame>("Device disconnected, no further data can be received"));

        using var localCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        localCancellationTokenSource.CancelAfter(timeout);
        var spinWait = new SpinWait();
        while (!localCancellationTokenSource.IsCancellationRequested)
        {
            if (dataChannel.TryDequeue(out var message))
                return new ValueTask<Result<StmCanFrame>>(Result.Ok<StmCanFrame>(message));
            spinWait.SpinOnce();
        }
        // Timeout and caller cancellation give the same cancelled result, so callers cannot tell
        // them apart.
        return new ValueTask<Result<StmCanFrame>>(Result.Cancelled<StmCanFrame>("Operation cancelled by user or no data present"));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static TimeSpan ConvertDelayToTimeSpan(byte value)
    {
        // Values 0–126 are taken directly as milliseconds. Any higher value uses only its low
        // nibble in tenths of a millisecond: 0xF3 gives 3, which is 0.3 ms, and 127 gives 15,
        // which is 1.5 ms.
        if (value < 127)
            return TimeSpan.FromMilliseconds(value);
        var dec = value & 0xF;
        return TimeSpan.FromMilliseconds(dec * 0.1);
    }

    #region Event handlers

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void OnCanSpeedReceived(DORNEVAN.Transport.Can.CanProg.Internal.EventsParser sender, DORNEVAN.Transport.Can.CanProg.Internal.SpeedReceviedArgs args)
    {
        // Only successful probes change CurrentSpeed; failed probes keep the previous value.
        if (args.Status == DORNEVAN.Transport.Can.CanProg.Internal.Commands.SpeedProbingStatus.Success)
            CurrentSpeed = args.CanSpeed;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void OnCommunicationDataReceived(DORNEVAN.Transport.Can.CanProg.Internal.EventsParser sender, StmCanFrame message)
    {
        // Frames that are not request, response or broadcast, or that fail the IWM validity check,
        // are dropped and never reach the queue. A wait then times out instead of seeing them.
        if (!message.IsRequestMessage() && !message.IsResponseMessage() && !message.IsBroadcastMessage())
            return;
        if (!message.IsIWMValidMessage())
            return;

        logger.ZeroLogTrace("CAN: {0}", message);
        dataChannel.Enqueue(message);
    }
    #endregion
}
