/*
 * Adapts a CAN adapter on a serial port to ILowLevelDevice by carrying byte payloads as segmented
 * IWM frames over CAN. The EventsParser's MessageReceived event delivers incoming frames, which
 * are filtered and queued in dataChannel. SendAsync and WaitAsync both drain that queue by
 * spin-polling while they trade head, flow-control response and data frames with the endpoint.
 * ConnectAsync opens the port and then runs speed discovery, and the port's status stream is
 * mapped to disconnect reasons. PushToUARTAsync chains one send with one wait, and the reassembled
 * incoming message is published on UARTResponse rather than returned.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport.Can.CanProg.IWM;
using DORNEVAN.Transport.Can.CanProg.Internal;
using DORNEVAN.Transport.Can.CanProg.Internal.Commands;
using Author.GlobalConf;
using Microsoft.Extensions.Logging;
using JALTENIX.Client.Igla.Internal.Peripherals.Utils;

namespace DORNEVAN.Transport.Can.CanProg
{
    internal class CanProgLowLevelDevice : ILowLevelDevice, IDisposable
    {
        private const int AttMaximumTransmissionUnit = 256;
        private readonly ILogger<CanProgLowLevelDevice> logger;
        private readonly CompositeDisposable disposables;
        private readonly IAsyncCommunication asyncCommunication;
        private readonly EventsParser eventsParser;
        private readonly Subject<DeviceDisconnectReason> deviceDisconnectedObservable;
        private readonly CanProgLowLevelDeviceManager deviceManager;
        /// <summary>
        /// Frames accepted by OnCommunicationDataReceived wait here until
        /// WaitNextDataFromDeviceAsync dequeues them. The queue is shared by sending and receiving,
        /// so any frame queued during a transfer is taken by whichever wait runs next, in arrival
        /// order.
        /// </summary>
        private readonly ConcurrentQueue<StmCanFrame> dataChannel;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private CanSpeed currentSpeed;

        public IAdvertisingDataService AdvertisingData { get; } = new CanProgAdvertisingDataService();
        public bool HasVariableRateQualityOfSignal { get => false; }
        public bool HasRSSIQualityOfSignal { get => false; }
        public bool HasPseudoPhysicalAddress { get => true; }
        public sbyte InitialQualityOfSignal { get; }
        public sbyte MinimalQualityOfSignal { get => 0; }
        public sbyte MaximalQualityOfSignal { get => 100; }
        public sbyte OfflineQualityOfSignal { get => 0; }
        public PhysicalAddress Address { get; }
        public PHY_IFACE_TYPE DeviceType { get => PHY_IFACE_TYPE.PHY_IFACE_TYPE_SERIAL; }
        public bool RequiresByteStuffing { get => false; }

        /// <summary>
        /// Only OnCanSpeedReceived assigns this, through the private setter, so the value is the
        /// last speed reported with a Normal status.
        /// </summary>
        public CanSpeed CurrentSpeed
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => currentSpeed;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            private set => currentSpeed = value;
        }

        /// <summary>
        /// Reflects only whether the port is open, not whether a CAN endpoint has answered.
        /// </summary>
        public bool IsConnected
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => asyncCommunication.IsOpened;
        }

        /// <summary>
        /// No service discovery takes place here, so this is fixed at true and
        /// DeviceServicesDiscovered emits a single true.
        /// </summary>
        public bool ServicesDiscovered { get => true; }

        public bool IsDisposed { get; private set; }

        public ILowLevelDeviceManager Manager { get => deviceManager; }

        public IObservable<DeviceDisconnectReason> Disconnected { get => deviceDisconnectedObservable; }

        public IObservable<bool> DeviceServicesDiscovered { get => Observable.Return(true); }

        public IObservable<sbyte> QualityOfSignal { get; }

        private readonly Subject<byte[]> uartResponseObservable = new Subject<byte[]>();

        public IObservable<byte[]> UARTResponse { get => uartResponseObservable; }

        /// <summary>
        /// Set while SendAsync or WaitAsync is moving frames. Those methods clear it before each
        /// return that comes after it was set.
        /// </summary>
        private readonly SafeFlag isDeviceBusy = new SafeFlag(false);

        public CanProgLowLevelDevice(CanProgLowLevelDeviceManager deviceManager, IAsyncCommunication asyncCommunication, EventsParser eventsParser, ILogger<CanProgLowLevelDevice> logger)
        {
            this.deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
            this.asyncCommunication = asyncCommunication ?? throw new ArgumentNullException(nameof(asyncCommunication));
            this.eventsParser = eventsParser ?? throw new ArgumentNullException(nameof(eventsParser));
            this.dataChannel = new ConcurrentQueue<StmCanFrame>();
            this.disposables = new CompositeDisposable();
            // The physical address is derived from the port, so each port yields its own pseudo
            // address.
            this.Address = CanProgHelper.ToPhysicalAddress(asyncCommunication.Port);
            this.logger = logger;
            // Starts at MinimalQualityOfSignal, which is 0, the same value as the offline level.
            this.InitialQualityOfSignal = this.MinimalQualityOfSignal;

            // Periodically push current connection state to `QualityOfSignal` followers.
            this.QualityOfSignal = Observable.Create<sbyte>(obs =>
            {
                // The timer's first tick is due immediately and then repeats every 1500 ms. A
                // subscriber gets 100 while the port is open and 0 otherwise, and each
                // subscription runs its own timer.
                var timer = Observable
                    .Timer(DateTimeOffset.UtcNow, TimeSpan.FromMilliseconds(1500))
                    .Subscribe(_ => { if (this.IsConnected) obs.OnNext(this.MaximalQualityOfSignal); else obs.OnNext(OfflineQualityOfSignal); });
                // Ending a subscription completes that observer and stops its timer.
                return Disposable.Create(() => { obs.OnCompleted(); timer.Dispose(); });
            });

            // Rules how to translate internal communication state to external device disconnect reason.
            // Has to be observable, so there will be no problem that no-one thought about that (lost the source of events forever),
            // because someone can use this information in the future.
            this.deviceDisconnectedObservable = new Subject<DeviceDisconnectReason>();
            // The connection is added to disposables, so it ends when the device is disposed.
            this.deviceDisconnectedObservable.Publish().Connect(this.disposables);

            // Opened is filtered out, so reopening emits nothing. Every other state becomes a
            // disconnect reason, and any state not matched explicitly falls back to
            // DeviceDisconnect.
            this.asyncCommunication.Status
                .Where(e => e != ConnectionState.Opened)
                .Select(e => e switch
                {
                    ConnectionState.Connecting => DeviceDisconnectReason.Unknown,
                    ConnectionState.Closed => DeviceDisconnectReason.NoSignal,
                    ConnectionState.Closing => DeviceDisconnectReason.BluetoothOff,
                    _ => DeviceDisconnectReason.DeviceDisconnect
                })
                .SubscribeSafe(this.deviceDisconnectedObservable)
                .DisposeWith(this.disposables);

            // From this point speed reports update CurrentSpeed and matching CAN frames are
            // queued, even before any transfer is waiting for them.
            this.eventsParser.SpeedReceived += this.OnCanSpeedReceived;
            this.eventsParser.MessageReceived += this.OnCommunicationDataReceived;
        }

        /// <summary>
        /// Idempotent: after the first call IsDisposed is true and later calls return at once.
        /// </summary>
        public void Dispose()
        {
            if (this.IsDisposed)
                return;

            this.OnDisposing(disposing: true);
            this.IsDisposed = true;

            GC.SuppressFinalize(this);
        }

        public async ValueTask<DeviceConnectResult> ConnectAsync(DeviceConnectionOptions connectionOptions, CancellationToken cancellationToken)
        {
            if (this.IsConnected) return DeviceConnectResult.AlreadyConnected;
            if (cancellationToken.IsCancellationRequested) return DeviceConnectResult.Cancelled;

            this.logger?.ZeroLogDebug("Opening port [{0}]...", this.asyncCommunication.Port.Name);
            try
            {
                var result = await this.asyncCommunication.OpenAsync(cancellationToken);
                // A disposed-object failure is rethrown here, and the general catch below turns it
                // into Error.
                if (result.ErrorIs<ObjectDisposedException>()) throw result.Exception;
                if (result.IsFailed) return DeviceConnectResult.Error;

                // Discovery runs with applyIfAuto set to true here, unlike RunSpeedDiscoveryAsync.
                // If no speed is found, the port is closed again so IsConnected does not stay true
                // for a link that failed setup.
                var deviceSpeedDiscoverer = new DeviceSpeedDiscoverer(
                    this.asyncCommunication,
                    this.eventsParser,
                    applyIfAuto: true,
                    logger: this.logger
                );
                var deviceSpeedFound = await deviceSpeedDiscoverer
                    .DiscoverAsync(cancellationToken)
                    .FreeContext();
                if (deviceSpeedFound.IsFailed)
                {
                    await this.asyncCommunication.CloseAsync();
                    return DeviceConnectResult.Error;
                }

                return DeviceConnectResult.Connected;
            }
            catch (OperationCanceledException)
            {
                return DeviceConnectResult.Cancelled;
            }
            catch (Exception)
            {
                return DeviceConnectResult.Error;
            }
        }

        /// <summary>
        /// Returns Disconnected in both cases, whether the port was open or already closed.
        /// </summary>
        public async ValueTask<DeviceDisconnectResult> DisconnectAsync()
        {
            if (!this.IsConnected)
            {
                this.logger?.ZeroLogTrace("Port [{0}] already closed", this.asyncCommunication.Port.Name);
                return DeviceDisconnectResult.Disconnected;
            }

            this.logger?.ZeroLogDebug("Closinng port [{0}]", this.asyncCommunication.Port.Name);
            if (this.IsConnected)
            {
                await this.asyncCommunication.CloseAsync();
            }

            return DeviceDisconnectResult.Disconnected;
        }

        /// <summary>
        /// Sends the payload, then waits for one reply message. The reply bytes reach subscribers
        /// through UARTResponse, and the bool only reports success. The timeout applies to each
        /// frame step separately, not to the whole exchange. An empty payload returns false without
        /// touching the bus.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveOptimization)]
        [SkipLocalsInit]
        public async ValueTask<bool> PushToUARTAsync(ReadOnlyMemory<byte> data, int timeout, CancellationToken ct)
        {
            if (data.IsEmpty) return false;

            var sendResult = await this.SendAsync(data, timeout, ct);
            if (!sendResult)
            {
                this.logger?.ZeroLogError(sendResult.Exception, "Unable to push to UART");
                return false;
            }

            var waitResult = await this.WaitAsync(timeout, ct);
            if (!waitResult)
            {
                this.logger?.ZeroLogError(waitResult.Exception, "Unable to receive data from UART");
                return false;
            }

            // we receive data in special CAN event
            return true;
        }

        /// <summary>
        /// This device has no data services, so every pull yields an empty array.
        /// </summary>
        public ValueTask<byte[]> PullFromServiceAsync(DataServiceType discoveredServiceType, int timeout, CancellationToken ct)
        {
            return ValueTask.FromResult(Array.Empty<byte>());
        }

        /// <summary>
        /// DiscoverSpeed is the only service handled. Any other value returns a NotSupported
        /// result.
        /// </summary>
        public ValueTask<Result> RunSpecialService(DeviceServiceType service, CancellationToken ct)
        {
            return service switch
            {
                DeviceServiceType.DiscoverSpeed => this.RunSpeedDiscoveryAsync(ct),
                _ => new ValueTask<Result>(Result.NotSupported("Service not supported"))
            };
        }

        /// <summary>
        /// Disconnected is completed first, so subscribers see completion before the port and the
        /// status subscription are disposed.
        /// </summary>
        private void OnDisposing(bool disposing)
        {
            this.deviceDisconnectedObservable.OnCompleted();
            this.asyncCommunication.DisposeAsync();
            this.disposables.Dispose();
        }

        /// <summary>
        /// The workload must start with a full UniversalHeader, because it is read as one and then
        /// sliced off. The method sends a head frame with id 2016, then loops: it waits for a
        /// flow-control frame with id 2024, then sends as many data frames of up to six bytes as
        /// that frame allows. It repeats until every packet is sent. An Interrupt flow ends the
        /// transfer as Cancelled.
        /// </summary>
        public async ValueTask<Result> SendAsync(ReadOnlyMemory<byte> workload, int timeout, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);

            this.isDeviceBusy.Set();

            // Cast IWM data structures
            var head = IWMInteropExtensions.CreateIWMHead(
                ref workload.AsUniversalHeader(),
                workload.Length,
                IWMVersions.Ver20
            );
            StmCanFrame canRequest = StmCanFrame.FromDataStandardFrame<IWMFrameHead>(2016u, Unsafe.SizeOf<IWMFrameHead>(), head);
            var pushResult = await this.PushNextDataToDeviceAsync(canRequest, timeout, cancellationToken).FreeContext();
            if (pushResult.IsFailed)
            {
                this.isDeviceBusy.Reset();
                return Result.InvalidOperation("Unable to receive request-to-send from CAN endpoint");
            }

            // Skip IWM header since it was pushed independently
            var userData = workload[UniversalHeader.Size..];
            // The packet count comes from the size written into the head, minus the universal
            // header, and not from workload.Length.
            int localSizeofWithoutIWMHeader = head.FrameAndSize.Size - UniversalHeader.Size; // just local variable for convient read
            // Choose how many packets we must send for the user's data (if it fits into one CAN packet, it will be 1, otherwise we must use packets)
            int maxPacketsToReceive = localSizeofWithoutIWMHeader > 6 ? (int)Math.Ceiling((double)localSizeofWithoutIWMHeader / 6) : 1;
            int localPacketsToReceive = maxPacketsToReceive;
            int sentBytes = 0;
            do
            {
                var responseReceiveResult = await this.WaitNextDataFromDeviceAsync(timeout, cancellationToken).FreeContext();
                if (responseReceiveResult.IsFailed)
                {
                    this.isDeviceBusy.Reset();
                    return Result.InvalidOperation("Unable to receive ready-to-receive from CAN endpoint");
                }

                var responseReceive = responseReceiveResult.Value;
                // The reply must carry id 2024. Any other frame found in the queue at this point
                // aborts the transfer.
                if (responseReceive.Id != 2024u)
                {
                    this.isDeviceBusy.Reset();
                    return Result.InvalidOperation("Invalid CanId received: only ResponseId allowed");
                }

                var response = responseReceive.ToData<IWMFrameResponse>();
                byte allowedPackets = response.Size;
                if (!response.IsFrame(FrameDefinition.Response))
                {
                    this.isDeviceBusy.Reset();
                    return Result.InvalidOperation("Invalid frame type received: only response allowed");
                }

                if (response.IsFlow(FrameResponseState.Interrupt))
                {
                    this.isDeviceBusy.Reset();
                    return Result.Cancelled("Cancelled by CAN endpoint");
                }

                // After the requested pause, the packets for this round are still sent.
                if (response.IsFlow(FrameResponseState.PauseRequest))
                    await Task.Delay(ConvertDelayToTimeSpan(response.Time));

                // Inner loop: Send data until we exchange with maximum packets the device allowed
                int currentPacketIndex = 0;
                // Each round sends the smaller of the remaining count and the count the endpoint
                // allowed. For example, with 3 remaining and 2 allowed, 2 go now and 1 after the
                // next flow-control frame. If 0 are allowed, nothing is sent and the loop waits
                // for another response.
                int localMaxPacketsToReceive = localPacketsToReceive < allowedPackets ? localPacketsToReceive : allowedPackets;
                int preambleSize = Unsafe.SizeOf<IWMFrameDataOnlyPreambuleAndFrame>();
                for (int localPacketIndex = 0; localPacketIndex < localMaxPacketsToReceive; ++localPacketIndex)
                {
                    var packetData = userData[sentBytes..];
                    // Only the last packet can be shorter than six bytes.
                    int packetDataLength = packetData.Length < 6 ? packetData.Length : 6;
                    // Packet indexes restart from zero in each flow-control round, because
                    // currentPacketIndex is declared inside the outer loop.
                    var dataRequest = IWMInteropExtensions.CreateIWMData(currentPacketIndex, packetData.Span[..packetDataLength]);
                    // The frame length is the preamble plus the data length, which is how
                    // WaitAsync recovers the number of user bytes.
                    StmCanFrame canData = StmCanFrame.FromDataStandardFrame(2016u, preambleSize + packetDataLength, dataRequest);
                    var dataSendResult = await this.PushNextDataToDeviceAsync(canData, timeout, cancellationToken).FreeContext();
                    if (dataSendResult.IsFailed)
                    {
                        this.isDeviceBusy.Reset();
                        return Result.InvalidOperation("Unable to receive info from CAN endpoint");
                    }

                    sentBytes += packetDataLength;
                    ++currentPacketIndex;
                }

                localPacketsToReceive -= localMaxPacketsToReceive;
            } while (localPacketsToReceive > 0);

            this.isDeviceBusy.Reset();

            return Result.Ok();
        }

        // wait for CanEvent.MessageReceived
        public async ValueTask<Result> WaitAsync(int timeout, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);

            var requestReceive = await this.WaitNextDataFromDeviceAsync(timeout, cancellationToken).FreeContext();
            if (requestReceive.IsFailed)
            {
                this.isDeviceBusy.Reset();
                return Result.InvalidOperation("Unable to receive request-to-send from CAN endpoint");
            }
            // The busy flag is set only after the head frame has arrived, so an idle wait does not
            // mark the device busy.
            this.isDeviceBusy.Set();

            var request = requestReceive.Value;
            if (request.Id != 2016u)
            {
                this.isDeviceBusy.Reset();
                return Result.InvalidOperation("Invalid CanId received: only RequestId allowed");
            }

            // Cast IWM data structures
            var canRequest = request.ToData<IWMFrameHead>();

            // Create temporary buffer
            int localSize = canRequest.FrameAndSize.Size;
            // The first three bytes hold source, destination and command, so a size below 3 cannot
            // hold them. For example, size 17 leaves 14 bytes, which means 3 data packets.
            if (localSize < 3)
            {
                this.isDeviceBusy.Reset();
                return Result.InvalidOperation("Invalid frame size received from CAN endpoint");
            }
            // Prepend JALTENIX
            byte[] tempBuffer = new byte[localSize];
            tempBuffer[0] = canRequest.Source.Value;
            tempBuffer[1] = canRequest.Destination.Value;
            tempBuffer[2] = (byte)canRequest.Command;
            int tempBufferPosition = 3;

            int withoutHeader = localSize - 3;
            int overallPacketsCount = withoutHeader > 6 ? (int)Math.Ceiling((double)withoutHeader / 6) : 1;
            int packetsToReceive = overallPacketsCount;
            // Outer loop: Reading data packets until we get all data
            do
            {
                // Cancellation is checked between rounds. Before returning Cancelled, an Interrupt
                // frame is sent so the endpoint stops transmitting.
                if (cancellationToken.IsCancellationRequested)
                {
                    var cancellationResponse = IWMInteropExtensions.CreateIWMResponseInterrupt();
                    StmCanFrame canCancellationResponse = StmCanFrame.FromDataStandardFrame(2024u, Unsafe.SizeOf<IWMFrameResponse>(), cancellationResponse);
                    var cancellationResponseSend = await this.PushNextDataToDeviceAsync(canCancellationResponse, timeout, cancellationToken).FreeContext();
                    if (cancellationResponseSend.IsFailed)
                    {
                        this.isDeviceBusy.Reset();
                        return Result.InvalidOperation("Failed to send control-flow (Interrupt) data to CAN endpoint");
                    }
                    this.isDeviceBusy.Reset();
                    return Result.Cancelled(cancellationToken);
                }

                var response = IWMInteropExtensions.CreateIWMResponseReadyToReceiveNoSalt();
                StmCanFrame canResponse = StmCanFrame.FromDataStandardFrame(2024u, Unsafe.SizeOf<IWMFrameResponse>(), response);
                var responseSend = await this.PushNextDataToDeviceAsync(canResponse, timeout, cancellationToken).FreeContext();
                if (responseSend.IsFailed)
                {
                    this.isDeviceBusy.Reset();
                    return Result.InvalidOperation("Failed to send control-flow (RTR) data to CAN endpoint");
                }

                // Inner loop: Recieve Data until we exchange with maximum packets
                // Take the smaller of two values: packets still to receive and packets count that device RTRs  
                int currentPacketIndex = 0;
                // The batch size is the count carried in the locally built ready-to-receive frame,
                // capped by the packets still missing.
                int maxPacketsToReceive = packetsToReceive < response.Size ? packetsToReceive : response.Size;
                for (int localPacketIndex = 0; localPacketIndex < maxPacketsToReceive; ++localPacketIndex)
                {
                    var dataReceiveResult = await this.WaitNextDataFromDeviceAsync(timeout, cancellationToken).FreeContext();
                    if (dataReceiveResult.IsFailed)
                    {
                        this.isDeviceBusy.Reset();
                        return Result.InvalidOperation("Unable to receive info from CAN endpoint");
                    }

                    var dataReceive = dataReceiveResult.Value;
                    if (dataReceive.Id != 2016u)
                    {
                        this.isDeviceBusy.Reset();
                        return Result.InvalidOperation("Invalid CanId received: only RequestId allowed");
                    }

                    var dataResponse = dataReceive.ToData<IWMFrameData>();

                    // The number of user bytes comes from the frame length minus the preamble. It
                    // is rejected if it is negative, longer than the frame's user bytes, or larger
                    // than the space left in tempBuffer. This way, a peer sending more than its
                    // head announced gets an error instead of overrunning the buffer.
                    int userDataOnlyLength = (int)dataReceive.Length - Unsafe.SizeOf<IWMFrameDataOnlyPreambuleAndFrame>();
                    if (userDataOnlyLength < 0
                        || userDataOnlyLength > dataResponse.UserBytes.Length
                        || userDataOnlyLength > tempBuffer.Length - tempBufferPosition)
                    {
                        this.isDeviceBusy.Reset();
                        return Result.InvalidOperation("Invalid data length received from CAN endpoint");
                    }

                    // If packets are shorter than expected, the bytes after tempBufferPosition
                    // keep their initial zero value.
                    dataResponse.UserBytes[..userDataOnlyLength].CopyTo(tempBuffer.AsSpan(tempBufferPosition, userDataOnlyLength));
                    tempBufferPosition += userDataOnlyLength;
                }

                packetsToReceive -= maxPacketsToReceive;
            } while (packetsToReceive > 0);

            this.isDeviceBusy.Reset();

            // The message goes to subscribers rather than to the caller, and the result only
            // signals success.
            uartResponseObservable.OnNext(tempBuffer);

            return Result.Ok();
        }

        private ValueTask<Result> PushNextDataToDeviceAsync(StmCanFrame workload, int timeout, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return new ValueTask<Result>(Result.Cancelled(cancellationToken));

            // A new command object is built for each frame, and the millisecond timeout becomes a
            // TimeSpan.
            var command = new CanMessageCommand(this.asyncCommunication, eventsParser, logger);
            return command.ExecuteAsync(workload, TimeSpan.FromMilliseconds(timeout), cancellationToken);
        }

        /// <summary>
        /// Despite the ValueTask return type, this runs synchronously and spins on the calling
        /// thread until a frame is dequeued, the timeout passes, or the caller cancels. It fails at
        /// once if the port is not Opened. Timeout and cancellation both give the same Cancelled
        /// result.
        /// </summary>
        private ValueTask<Result<StmCanFrame>> WaitNextDataFromDeviceAsync(int timeout, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return new ValueTask<Result<StmCanFrame>>(Result.Cancelled<StmCanFrame>(cancellationToken));
            if (this.asyncCommunication.CurrentConnectionState is not ConnectionState.Opened)
                return new ValueTask<Result<StmCanFrame>>(Result.InvalidOperation<StmCanFrame>("Device disconnected, no further data can be received"));

            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                cts.CancelAfter(timeout);
                SpinWait spinWait = new();
                while (!cts.IsCancellationRequested)
                {
                    if (this.dataChannel.TryDequeue(out var result)) return new ValueTask<Result<StmCanFrame>>(Result.Ok(result));
                    spinWait.SpinOnce();
                }

                return new ValueTask<Result<StmCanFrame>>(Result.Cancelled<StmCanFrame>("Operation cancelled by user or no data present"));
            }
        }

        /// <summary>
        /// Values below 0x7F are taken directly as milliseconds, so 20 gives 20 ms. From 0x7F up
        /// only the low four bits count, scaled by 100 / 1000, so 0xF5 gives 5, which is 0.5 ms.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static TimeSpan ConvertDelayToTimeSpan(byte value)
        {
            if (value < 0x7F) return TimeSpan.FromMilliseconds(value);

            int interval = value & 0x0F;
            return TimeSpan.FromMilliseconds(interval * 100.0 / 1000.0);  // Значение интервала в миллисекундах
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void OnCanSpeedReceived(EventsParser sender, DirectStatus status, CanSpeed canSpeed)
        {
            // Speed reports with any status other than Normal are ignored.
            if (status == DirectStatus.Normal) this.CurrentSpeed = canSpeed;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void OnCommunicationDataReceived(EventsParser sender, StmCanFrame message)
        {
            // Only request, response or broadcast frames that also pass the IWM validity check
            // reach the queue. All other traffic is dropped here.
            if (!message.IsRequestMessage() && !message.IsResponseMessage() && !message.IsBroadcastMessage()) return;
            if (!message.IsIWMValidMessage()) return;

            this.logger.ZeroLogTrace("CAN: {0}", message);

            this.dataChannel.Enqueue(message);
        }

        /// <summary>
        /// Unlike ConnectAsync, this runs discovery with applyIfAuto set to false. A failure
        /// becomes an Error result that carries the discoverer's exception.
        /// </summary>
        private async ValueTask<Result> RunSpeedDiscoveryAsync(CancellationToken ct)
        {
            if (ct.IsCancellationRequested) return Result.Cancelled(ct);

            var deviceSpeedDiscoverer = new DeviceSpeedDiscoverer(
                this.asyncCommunication,
                this.eventsParser,
                applyIfAuto: false,
                logger: this.logger
            );
            var result = await deviceSpeedDiscoverer
                .DiscoverAsync(ct)
                .FreeContext();

            return result.IsSuccess ? Result.Ok() : Result.Error(result.Exception);
        }
    }
}
