/*
 * Maintains a connection to one named serial port and exposes it through the asynchronous
 * communication interface. The constructor starts a background maintainer that opens the port at
 * 115200 baud, 8 data bits, no parity and one stop bit, and retries every 1.5 seconds when opening
 * fails. Once the port is open, the maintainer serves write requests that WriteAsync queues
 * through a bounded channel, and completes each request after its bytes reach the port stream.
 * Incoming bytes arrive through the port's DataReceived event and are pushed to ReceivedBytes
 * subscribers. OpenAsync and WriteAsync wait on the ready event that the maintainer sets once the
 * port is being served.
 */
using System.Diagnostics;
using System.IO.Ports;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Logging;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Driver.ComPort
{
    // based on SerialPort
    public class AsyncCommunicationDotNet : IAsyncCommunication
    {
        private readonly ILogger logger;
        
        /// <summary>
        /// Set when Open succeeds and cleared only by disposal. While it stays set, an exception in
        /// the serving loop sends control back to re-signal readiness on the same port instead of
        /// reopening it.
        /// </summary>
        private readonly SafeFlag deviceMaintainingConnectionFlag;
        private readonly SafeFlag deviceReadyFlag;
        
        /// <summary>
        /// Manual-reset event that callers await until the maintainer starts serving a port. It
        /// stays set while the port is up, and after a disconnection new waits block until the next
        /// successful open.
        /// </summary>
        private readonly InterlockedManualResetEvent deviceReadyEvent;
        private readonly InterlockedManualResetEvent deviceReadingDoneEvent;
        /// <summary>
        /// Reset on the first successful write of a batch and set again after the batch and
        /// whenever a connection ends. It starts set because nothing is being written.
        /// </summary>
        private readonly InterlockedManualResetEvent deviceWritingDoneEvent;
        private readonly InterlockedManualResetEvent deviceExitEvent;
        
        private readonly SafeFlag isDisposedFlag;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private CancellationTokenSource cancellationTokenSource;

        private Task maintainerTask = Task.CompletedTask;

        /// <summary>
        /// Queue of pending writes between WriteAsync and the maintainer; only the maintainer reads
        /// it, so writes reach the port one at a time in queue order.
        /// </summary>
        private readonly Channel<CommChannelData> deviceDataChannel;
        private readonly ChannelWriter<CommChannelData> deviceDataChannelWriter;
        
        /// <summary>
        /// Replays the latest published state to new subscribers. It starts at None while
        /// CurrentConnectionState starts at Connecting, so the two differ until the first change is
        /// published.
        /// </summary>
        private readonly System.Reactive.Subjects.BehaviorSubject<ConnectionState> statusObservable;
        private readonly System.Reactive.Subjects.Subject<byte[]> receivedDataObservable; 
        private readonly System.Reactive.Subjects.Subject<Exception> errorsObservable; 
        
        public event SyncEventHandler<IAsyncCommunication, ConnectionState>? ConnectionStatusChanged;

        #region properties

        public IObservable<ConnectionState> Status
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => statusObservable;
        }

        public IObservable<byte[]> ReceivedBytes
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => receivedDataObservable;
        }

        public IObservable<Exception> Errors
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => errorsObservable;
        }

        public ConnectionState CurrentConnectionState { get; private set; } = ConnectionState.Connecting;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SerialPortInfo portInfo;

        public SerialPortInfo Port
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => portInfo;
        }

        public bool IsOpened
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => deviceReadyFlag;
        }

        public bool IsDisposed
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => isDisposedFlag;
        }

        #endregion

        #region ctor

        /// <summary>
        /// Communication to specified serial port
        /// </summary> 
        public AsyncCommunicationDotNet(SerialPortInfo serialPortInfo, CommunicationDescription description, ILogger logger)
        {
            portInfo = serialPortInfo;
            this.logger = logger;
            
            deviceMaintainingConnectionFlag = new SafeFlag(false);
            deviceReadyFlag = new SafeFlag(false);
            
            deviceReadyEvent = new InterlockedManualResetEvent(false);
            deviceReadingDoneEvent = new InterlockedManualResetEvent(true);
            deviceWritingDoneEvent = new InterlockedManualResetEvent(true);
            deviceExitEvent = new InterlockedManualResetEvent(false);
            
            // With capacity 16 and Wait mode, a caller that finds 16 requests already queued waits
            // in WriteAsync until the maintainer takes one.
            deviceDataChannel = Channel.CreateBounded<CommChannelData>(new BoundedChannelOptions(16)
            {
                FullMode = BoundedChannelFullMode.Wait,
                AllowSynchronousContinuations = true,
            });
            deviceDataChannelWriter = deviceDataChannel.Writer;

            isDisposedFlag = new SafeFlag(false);

            statusObservable = new System.Reactive.Subjects.BehaviorSubject<ConnectionState>(ConnectionState.None);
            receivedDataObservable = new System.Reactive.Subjects.Subject<byte[]>();
            errorsObservable = new System.Reactive.Subjects.Subject<Exception>();
            
            // The maintainer starts at once, so the port is opened in the background whether or
            // not OpenAsync is called; this token is cancelled only by disposal.
            cancellationTokenSource = new CancellationTokenSource();
            maintainerTask = Task.Run(() => MaintainerTask(cancellationTokenSource.Token));
        }

        #endregion

        #region IAsyncConnection

        public async ValueTask DisposeAsync()
        {
            if (IsDisposed)
                return;

            await OnDisposingAsync(true);

            isDisposedFlag.Set();
        }

        /// <summary>
        /// Opens nothing itself: it returns Ok if the maintainer already reports the port ready,
        /// otherwise waits for the ready event and reports a false wait result as a timeout.
        /// </summary>
        public async ValueTask<Result> OpenAsync(CancellationToken cancellationToken)
        {
            if (IsDisposed)
                return Result.ObjectDisposed(nameof(AsyncCommunicationDotNet));

            if (deviceReadyFlag)
                return Result.Ok();

            
            var waitResult = await deviceReadyEvent.WaitAsync(cancellationToken);
            if(!waitResult)
                return Result.Timedout("Timeout while waiting device become ready");

            return Result.Ok();
        }

        public ValueTask CloseAsync()
        {
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Forwards every received byte array to the given stream and takes ownership of both the
        /// subscription and the stream; both are disposed with the other disposables when this
        /// object is disposed.
        /// </summary>
        public void RegisterDataStream(IDataStream dataStream)
        {
            ReceivedBytes
                .Subscribe(e => dataStream.ReceiveData(e))
                .DisposeWith(disposables);
            
            dataStream.DisposeWith(disposables);
        }

        public async ValueTask<Result> WriteAsync(ReadOnlyMemory<byte> bytes, CancellationToken cancellationToken)
        {
            if (IsDisposed)
                return Result.ObjectDisposed(nameof(AsyncCommunication));
            
            if (!deviceReadyFlag)
            {
                var waitResult = await deviceReadyEvent.WaitAsync(cancellationToken);
                if (!waitResult)
                    return Result.Timedout("Timeout deviceReadyEvent");
            }

            // ToArray copies the bytes, so the caller may reuse its buffer once the call returns;
            // the result reflects the maintainer's outcome, not just queuing.
            var data = new CommChannelData(bytes.ToArray());
            try
            {
                await deviceDataChannelWriter.WriteAsync(data, cancellationToken);
            }
            catch (OperationCanceledException exc)
            {
                return Result.Error(exc);
            }
            
            // This completes only when the maintainer calls SetDone or SetFailed. A request still
            // queued when the loop stops is failed by the maintainer.
            bool write = await data.Task;
            return write ? Result.Ok() : Result.InvalidOperation("Error while writing data");
        }
        
        #endregion

        #region handlers

        /// <summary>
        /// Clears the maintaining flag and cancels the token before completing the writer, so the
        /// loops already see cancellation when WaitToReadAsync reports a completed channel. The
        /// returned task does not wait for the maintainer to close the port.
        /// </summary>
        private ValueTask OnDisposingAsync(bool disposing)
        {
            deviceMaintainingConnectionFlag.Reset();
            cancellationTokenSource.Cancel();

            deviceDataChannelWriter.Complete();

            disposables.Dispose();

            maintainerTask = Task.CompletedTask;

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Core connection handler
        /// </summary>
        private async Task MaintainerTask(CancellationToken cancellationToken)
        {
            ChannelReader<CommChannelData> reader = deviceDataChannel.Reader;
            // Kept across attempts so the event handler can be detached from the previous port
            // before a new one is created.
            SerialPort? communication = null;

            while (!cancellationToken.IsCancellationRequested)
            {
                if (communication is not null)
                    communication.DataReceived -= HandleDataReceived;

                communication = new SerialPort
                {
                    BaudRate = 115200,
                    DataBits = 8,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    PortName = Port.Name,

                    ReadTimeout = 500,
                    WriteTimeout = 10000,
                    WriteBufferSize = 1024,
                    ReadBufferSize = 1024,
                };

                communication.DataReceived += HandleDataReceived;
                
                bool connectionAcquired = true;
                
                try
                {
                    communication.Open();
                    deviceMaintainingConnectionFlag.Set();
                }
                catch (Exception)
                {
                    // After a failed Open, the port is closed if it reports open and is then
                    // disposed, so each retry uses a new SerialPort.
                    if(communication.IsOpen)
                        communication.Close();
                    
                    connectionAcquired = false;
                    
                    if(communication.IsOpen)
                        communication.BaseStream.Dispose();
                    communication.Dispose();
                }

                // device initialized
                
                
                if (!connectionAcquired)
                {
                    // IfNeed will not overwrite NotReady, so repeated failures after a lost port
                    // keep reporting NotReady. The delay takes no token, so a cancellation during
                    // it is noticed only when it ends.
                    ChangeConnectionStatusIfNeed(ConnectionState.Timeout);
                    await Task.Delay(1500);
                    continue;
                }
                
                // Linked to the lifetime token, so either disposal or a local Cancel ends this
                // connection; a local cancel only restarts the outer loop with a new port.
                using var maintainerCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

                while (deviceMaintainingConnectionFlag && !maintainerCts.IsCancellationRequested)
                {
                    try
                    {
                        // used for interface
                        deviceExitEvent.Reset();
                        deviceReadyFlag.Set();
                        deviceReadyEvent.Set();
                        
                        // Overrides a NotReady left by an earlier lost port, which IfNeed would
                        // refuse to replace.
                        ChangeConnectionStatusAnyway(ConnectionState.Initialized);

                        while (!maintainerCts.IsCancellationRequested)
                        {
                            // device not available
                            if (!communication.IsOpen)
                            {
                                // Example: the device is unplugged and IsOpen turns false.
                                // NotReady is published, the local token is cancelled and both
                                // loops exit; cleanup keeps NotReady instead of Disconnected, and
                                // the outer loop then tries a new port.
                                ChangeConnectionStatusAnyway(ConnectionState.NotReady);
                                maintainerCts.Cancel();
                                break;
                            }
                            
                            bool isWritingToDevice = false;

                            // Throws once the local token is cancelled, which lands in the catch
                            // below and ends the loops. A false result means the writer was
                            // completed; disposal cancels before completing it, so the next token
                            // check exits.
                            var waitResult = await reader.WaitToReadAsync(maintainerCts.Token);
                            if(!waitResult)
                                continue;

                            while (reader.TryRead(out var request))
                            {
                                // Requests that cannot be written are failed rather than left
                                // queued, so their WriteAsync callers still get a result.
                                if (!communication.IsOpen || !communication.BaseStream.CanWrite)
                                {
                                    request.SetFailed();
                                    continue;
                                }
                                
                                try
                                {
                                    await communication.BaseStream.WriteAsync(request.Data, maintainerCts.Token);
                                    request.SetDone();
                                    if (!isWritingToDevice)
                                    {
                                        deviceWritingDoneEvent.Reset();
                                        isWritingToDevice = true;
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    // On cancellation the request taken from the queue fails
                                    // and the batch is abandoned.
                                    request.SetFailed();
                                    break;
                                }
                                catch (Exception)
                                {
                                    request.SetFailed();
                                }
                            }
                            
                            if (isWritingToDevice)
                                deviceWritingDoneEvent.Set();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                
                // didn't throw an exception if cancelled or device reset requested 
                
                communication.DataReceived -= HandleDataReceived;

                // The same teardown runs however the loops ended: detach the handler, close and
                // dispose the port, then publish Disconnected unless the state is NotReady.
                if(communication.IsOpen) 
                    communication.Close();
                if(communication.IsOpen)
                    communication.BaseStream.Dispose();
                communication.Dispose();
                
                ChangeConnectionStatusIfNeed(ConnectionState.Disconnected);
                
                // From here OpenAsync and WriteAsync wait again for the next connection.
                deviceReadyFlag.Reset();
                deviceReadyEvent.Reset();
                deviceExitEvent.Set();
                deviceReadingDoneEvent.Set();
                deviceWritingDoneEvent.Set();
            }

            // Reached only after the lifetime token is cancelled; requests still queued are failed
            // so no WriteAsync caller waits on them indefinitely.
            while (reader.TryRead(out var pending))
                pending.SetFailed();
        }
        
        private void ChangeConnectionStatusAnyway(ConnectionState newStatus)
        {
            if (CurrentConnectionState == newStatus)
                return;

            CurrentConnectionState = newStatus;
            ConnectionStatusChanged?.Invoke(this, newStatus);
            statusObservable.OnNext(newStatus);
        }
        
        /// <summary>
        /// Skips repeats and never replaces NotReady, so Timeout and Disconnected cannot hide a
        /// lost-device state. Only ChangeConnectionStatusAnyway leaves NotReady.
        /// </summary>
        private void ChangeConnectionStatusIfNeed(ConnectionState newStatus)
        {
            if (CurrentConnectionState == newStatus)
                return;

            if (CurrentConnectionState == ConnectionState.NotReady)
                return;

            CurrentConnectionState = newStatus;
            ConnectionStatusChanged?.Invoke(this, newStatus);
            statusObservable.OnNext(newStatus);
        }

        /// <summary>
        /// Keeps only the count Read actually returned. For example, with 10 bytes reported
        /// available and 7 read, a 7-byte array is logged as hex and published; nothing is
        /// published when none are available.
        /// </summary>
        private void HandleDataReceived(object sender, SerialDataReceivedEventArgs ev)
        {
            if (sender is not SerialPort serialPort)
                return;
            
            var bytesToRead = serialPort.BytesToRead;
            if (bytesToRead > 0)
            {
                byte[] unifiedBytes = new byte[bytesToRead];
                int readed = serialPort.Read(unifiedBytes, 0, unifiedBytes.Length);
                var bytes = unifiedBytes.AsSpan(0, readed).ToArray();

                logger?.ZeroLogDebug("Received: {0}", Convert.ToHexString(bytes));
                
                receivedDataObservable.OnNext(bytes);
            }
        }

        #endregion
    }
}
