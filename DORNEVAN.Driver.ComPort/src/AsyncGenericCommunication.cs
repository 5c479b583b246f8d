/*
 * Maintains a serial connection to the first port that matches a vendor and product id. The
 * maintainer searches again every 2.5 seconds while no port is found and retries every 1.5 seconds
 * when opening fails. The constructor starts this maintainer, which owns the port: it serves write
 * requests that WriteAsync queues through a bounded channel, and it runs a separate read loop that
 * publishes received chunks on ReceivedBytes and read failures on Errors. Any exception while
 * serving ends the connection, so the port is closed and the search starts over. Disposal cancels
 * the maintainer and waits for its exit, reading and writing signals before failing leftover
 * requests.
 */
using System.Diagnostics;
using System.IO.Ports;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;

namespace DORNEVAN.Driver.ComPort
{
    public class AsyncGenericCommunication : IAsyncCommunication
    {
        /// <summary>
        /// Used on every search, so Port is updated to whichever matching port was found most
        /// recently.
        /// </summary>
        private readonly ushort vendorId;
        private readonly ushort productId;
        
        private readonly SafeFlag deviceMaintainingConnectionFlag;
        private readonly SafeFlag deviceReadyFlag;
        
        private readonly InterlockedManualResetEvent deviceReadyEvent;
        private readonly InterlockedManualResetEvent deviceReadingDoneEvent;
        /// <summary>
        /// Reset during a write batch and set after it and after each connection ends; disposal
        /// waits for it, so it cannot finish in the middle of a batch.
        /// </summary>
        private readonly InterlockedManualResetEvent deviceWritingDoneEvent;
        /// <summary>
        /// Reset while a port is served and set after it is disposed. Disposal waits on it, or on
        /// the maintainer's end if no port was ever served.
        /// </summary>
        private readonly InterlockedManualResetEvent deviceExitEvent;
        
        private readonly SafeFlag isDisposedFlag;
        private CancellationTokenSource cancellationTokenSource;

        private Task maintainerTask = Task.CompletedTask;

        private readonly Channel<CommChannelData> deviceDataChannel;
        private readonly ChannelWriter<CommChannelData> deviceDataChannelWriter;
        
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

        public ConnectionState CurrentConnectionState { get; private set; } = ConnectionState.None;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SerialPortInfo portInfo = SerialPortInfo.Default;

        public SerialPortInfo Port
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => portInfo;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            private set => portInfo = value;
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
        /// Communication to autodetected vid pid
        /// </summary> 
        public AsyncGenericCommunication(ushort vendorId, ushort productId, CommunicationDescription description)
        {
            this.vendorId = vendorId;
            this.productId = productId;
            
            deviceMaintainingConnectionFlag = new SafeFlag(false);
            deviceReadyFlag = new SafeFlag(false);
            
            deviceReadyEvent = new InterlockedManualResetEvent(false);
            deviceReadingDoneEvent = new InterlockedManualResetEvent(true);
            deviceWritingDoneEvent = new InterlockedManualResetEvent(true);
            deviceExitEvent = new InterlockedManualResetEvent(false);
            
            // With capacity 16 and Wait mode, WriteAsync waits while 16 requests are queued, until
            // the maintainer drains them.
            deviceDataChannel = Channel.CreateBounded<CommChannelData>(new BoundedChannelOptions(16)
            {
                FullMode = BoundedChannelFullMode.Wait,
                AllowSynchronousContinuations = true,
            });
            deviceDataChannelWriter = deviceDataChannel.Writer;

            isDisposedFlag = new SafeFlag(false);

            statusObservable = new System.Reactive.Subjects.BehaviorSubject<ConnectionState>(CurrentConnectionState);
            receivedDataObservable = new System.Reactive.Subjects.Subject<byte[]>();
            errorsObservable = new System.Reactive.Subjects.Subject<Exception>();
            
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
        /// Only waits for the maintainer's ready event, with no call to open the port here; a false
        /// wait result is reported as a timeout.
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
        /// Each call queues one request. The bytes are copied by ToArray, so the caller's buffer
        /// may be reused once the call returns. A cancellation while the queue is full leaves the
        /// request unqueued.
        /// </summary>
        public async ValueTask<Result> WriteAsync(ReadOnlyMemory<byte> bytes, CancellationToken cancellationToken)
        {
            if (IsDisposed)
                return Result.ObjectDisposed(nameof(AsyncGenericCommunication));
            
            if (!deviceReadyFlag)
            {
                var waitResult = await deviceReadyEvent.WaitAsync(cancellationToken);
                if (!waitResult)
                    return Result.Timedout("Timeout deviceReadyEvent");
            }

            var data = new CommChannelData(bytes.ToArray());
            try
            {
                await deviceDataChannelWriter.WriteAsync(data, cancellationToken);
            }
            catch (OperationCanceledException exc)
            {
                return Result.Error(exc);
            }
            
            // wait until it finished writing to serialport, not serialport buffer
            bool write = await data.Task;
            return write ? Result.Ok() : Result.InvalidOperation("Error while writing data");
        }
        
        #endregion

        #region handlers

        /// <summary>
        /// Cancels first, then waits. The exit event is set after each connection ends and reset
        /// only when the next connection is served, so the wait for it ends at once whenever no
        /// port is currently being served.
        /// </summary>
        private async ValueTask OnDisposingAsync(bool disposing)
        {
            deviceMaintainingConnectionFlag.Reset();
            cancellationTokenSource.Cancel();

            // wait until base data finished
            var exitEventTask = Task.WhenAny(deviceExitEvent.WaitAsync().AsTask(), maintainerTask);
            var readingDoneEventTask = deviceReadingDoneEvent.WaitAsync().AsTask();
            var writingDoneEventTask = deviceWritingDoneEvent.WaitAsync().AsTask();

            // Disposal waits until the maintainer has signalled exit and both reading and writing
            // are done. If no connection was ever made, the end of the maintainer task stands in
            // for deviceExitEvent.
            await Task.WhenAll(exitEventTask, readingDoneEventTask, writingDoneEventTask);
            // Requests still left in the channel are failed so their callers receive a result.
            while (deviceDataChannel.Reader.TryRead(out var pending))
                pending.SetFailed();

            maintainerTask = Task.CompletedTask;
        }

        private async Task MaintainerTask(CancellationToken cancellationToken)
        {
            ChannelReader<CommChannelData> reader = deviceDataChannel.Reader;
            SerialPort communication;

            while (!cancellationToken.IsCancellationRequested)
            {
                // Only the first matching port is used. When none is found, Timeout is published
                // unless the state is NotReady. The delay observes the token, so cancelling here
                // ends the maintainer task with a cancellation exception, which disposal also
                // accepts as exit.
                var port = PortsEnumerator.GetAllSerialPortsAsync(vendorId, productId).FirstOrDefault();
                if (port is null)
                {
                    ChangeConnectionStatusIfNeed(ConnectionState.Timeout);
                    await Task.Delay(2500, cancellationToken);
                    continue;
                }

                Port = port;
                
                // Neither direction has a time limit of its own. Reading is done by
                // KickoffReadStreamWork on the base stream, not by a DataReceived handler.
                communication = new SerialPort
                {
                    BaudRate = 115200,
                    DataBits = 8,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    PortName = Port.Name,

                    ReadTimeout = Timeout.Infinite,
                    WriteTimeout = Timeout.Infinite,
                    WriteBufferSize = 1024,
                    ReadBufferSize = 1024,
                };
                
                
                bool connectionAcquired = true;
                
                try
                {
                    communication.Open();
                    deviceMaintainingConnectionFlag.Set();
                }
                catch (Exception)
                {
                    // A failed Open closes the port if it reports open and then disposes it.
                    // Unlike the search delay, the 1.5 second delay below takes no token.
                    if(communication.IsOpen)
                        communication.Close();
                    
                    connectionAcquired = false;
                    
                    communication.Dispose();
                }

                // device initialized
                
                
                if (!connectionAcquired)
                {
                    ChangeConnectionStatusIfNeed(ConnectionState.Timeout);
                    await Task.Delay(1500);
                    continue;
                }
                
                // used in device loop in case we have basestream write or basestream read issue
                var kickoffTask = Task.CompletedTask;

                // Linked to the lifetime token; cancelling it ends this connection and its read
                // loop, while the outer loop goes on searching.
                using var maintainerCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

                while (deviceMaintainingConnectionFlag && !maintainerCts.IsCancellationRequested)
                {
                    try
                    {
                        // used for interface
                        deviceExitEvent.Reset();
                        deviceReadyFlag.Set();
                        deviceReadyEvent.Set();
                        
                        // Published unconditionally, which replaces a NotReady left by an earlier
                        // lost port.
                        ChangeConnectionStatusAnyway(ConnectionState.Initialized);

                        while (!maintainerCts.IsCancellationRequested)
                        {
                            // Starts a read loop when none is running, on entry and after a read
                            // loop ended on an error. The check runs once per pass, so a stopped
                            // reader is restarted only after the next batch of writes wakes this
                            // loop.
                            if(kickoffTask.IsCompleted)
                                kickoffTask = KickoffReadStreamWork(communication.BaseStream, maintainerCts.Token);
                            
                            // device not available
                            if (!communication.IsOpen)
                            {
                                // Example: the device disappears and IsOpen is false. NotReady is
                                // published, the local token is cancelled and the read loop ends,
                                // then the port is closed and disposed. Disconnected is skipped,
                                // and later failed searches publish nothing until Initialized.
                                ChangeConnectionStatusAnyway(ConnectionState.NotReady);
                                maintainerCts.Cancel();
                                break;
                            }
                            
                            bool isWritingToDevice = false;

                            var waitResult = await reader.WaitToReadAsync(maintainerCts.Token);
                            if(!waitResult)
                                continue;

                            // All queued requests are taken as one batch and written in order;
                            // each completes as soon as its own stream write returns.
                            while (reader.TryRead(out var request))
                            {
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
                                catch (Exception)
                                {
                                    // A failed write, including one cancelled by the local token,
                                    // fails only that request, and the batch moves on to the next
                                    // one.
                                    request.SetFailed();
                                }
                            }
                            
                            if (isWritingToDevice)
                                deviceWritingDoneEvent.Set();
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception, including cancellation, ends this connection by
                        // cancelling the local token, so the port is found again by a new search
                        // rather than reused.
                        if (!maintainerCts.IsCancellationRequested)
                            maintainerCts.Cancel();
                    }
                }
                
                // didn't throw an exception if cancelled or device reset requested 
                
                await kickoffTask;

                if(communication.IsOpen) 
                    communication.Close();
                communication.Dispose();
                
                ChangeConnectionStatusIfNeed(ConnectionState.Disconnected);
                
                // From here OpenAsync and WriteAsync wait for the next connection. The exit,
                // reading and writing events stay set, which lets a pending disposal complete.
                deviceReadyFlag.Reset();
                deviceReadyEvent.Reset();
                deviceExitEvent.Set();
                deviceReadingDoneEvent.Set();
                deviceWritingDoneEvent.Set();
            }
        }
        
        /// <summary>
        /// Always publishes, even an unchanged state, and overrides NotReady.
        /// </summary>
        private void ChangeConnectionStatusAnyway(ConnectionState newStatus)
        {
            CurrentConnectionState = newStatus;
            ConnectionStatusChanged?.Invoke(this, newStatus);
            statusObservable.OnNext(newStatus);
        }
        
        /// <summary>
        /// Never replaces NotReady but otherwise publishes on every call, so each failed search
        /// reports Timeout again.
        /// </summary>
        private void ChangeConnectionStatusIfNeed(ConnectionState newStatus)
        {
            if (CurrentConnectionState == ConnectionState.NotReady)
                return;

            CurrentConnectionState = newStatus;
            ConnectionStatusChanged?.Invoke(this, newStatus);
            statusObservable.OnNext(newStatus);
        }

        /// <summary>
        /// Reads into a 256-byte buffer and publishes a new array per read, so 300 waiting bytes
        /// may arrive as chunks of 256 and 44. A zero-byte read pauses 250 ms, and a stream that
        /// cannot read is checked again every second.
        /// </summary>
        private async Task KickoffReadStreamWork(Stream stream, CancellationToken cancellationToken) 
        { 
            byte[] deviceBuffer = new byte[256]; 
         
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken); 
            while (!cts.IsCancellationRequested) 
            { 
                if (!stream.CanRead)
                {
                    await Task.Delay(1000, cts.Token);
                    continue;
                }

                try
                {
                    int bytesRead = await stream.ReadAsync(deviceBuffer, cts.Token);
                    
                    if (bytesRead > 0)
                    {
                        var received = new byte[bytesRead];
                        Buffer.BlockCopy(deviceBuffer, 0, received, 0, bytesRead);

                        receivedDataObservable.OnNext(received);
                    }
                    else
                    {
                        await Task.Delay(250, cts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // normal cancellation
                }
                catch (Exception exc)
                {
                    // Any other read error is published on Errors and ends this loop; the
                    // maintainer starts a new one on a later pass.
                    errorsObservable.OnNext(exc);
                    break;
                }
            }
        }
        
        #endregion
    }
}
