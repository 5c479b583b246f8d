/*
 * Keeps a serial connection alive on a background maintainer loop and funnels all writes through
 * it. The constructor starts the loop, which builds a SerialPortStream at 115200 baud 8N1 and
 * retries every 1.5 s while opening fails. On success the loop marks the device ready and serves a
 * bounded queue of write requests until it finds the port closed or is cancelled. OpenAsync and
 * WriteAsync only wait for readiness; WriteAsync enqueues a CommChannelData and awaits the
 * completion the loop sets for it. State changes go out through both ConnectionStatusChanged and
 * Status, and disposal cancels the loop and fails queued requests.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Channels;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using RJCP.IO.Ports;

namespace DORNEVAN.Driver.ComPort;

public partial class AsyncCommunication : IAsyncCommunication
{
    /// <summary>
    /// Set when a port opens and cleared only by disposal. While it is set, the maintainer keeps
    /// re-entering its connected loop after exceptions escape a session.
    /// </summary>
    private readonly SafeFlag deviceMaintainingConnectionFlag;
    private readonly SafeFlag deviceReadyFlag;
    /// <summary>
    /// The ready event gates callers: it is set together with deviceReadyFlag when a port opens and
    /// reset when the port is released. The reading and writing done events start signalled and
    /// return to signalled when a session ends.
    /// </summary>
    private readonly InterlockedManualResetEvent deviceReadyEvent;
    private readonly InterlockedManualResetEvent deviceReadingDoneEvent;
    private readonly InterlockedManualResetEvent deviceWritingDoneEvent;
    private readonly InterlockedManualResetEvent deviceExitEvent;
    private CancellationTokenSource cancellationTokenSource;
    /// <summary>
    /// Capacity 16 with FullMode.Wait, so a 17th pending write makes WriteAsync wait for space.
    /// AllowSynchronousContinuations lets a waiting reader or writer resume inline on the thread
    /// that completed its operation.
    /// </summary>
    private readonly Channel<CommChannelData> deviceDataChannel;
    private readonly ChannelWriter<CommChannelData> deviceDataChannelWriter;
    private readonly SafeFlag isDisposedFlag;
    /// <summary>
    /// BehaviorSubject replays the latest state to each new subscriber, starting with None.
    /// </summary>
    private readonly BehaviorSubject<ConnectionState> statusObservable;
    private readonly Subject<byte[]> receivedDataObservable;
    private readonly Subject<Exception> errorsObservable;

    public event SyncEventHandler<IAsyncCommunication, ConnectionState>? ConnectionStatusChanged;

    public IObservable<ConnectionState> Status
        => statusObservable;

    public IObservable<byte[]> ReceivedBytes
        => receivedDataObservable;

    public IObservable<Exception> Errors
        => errorsObservable;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly SerialPortInfo _port;
    public SerialPortInfo Port
        => _port;
    public bool IsOpened
        => deviceReadyFlag;
    public bool IsDisposed
        => isDisposedFlag;

    private readonly CompositeDisposable disposables = new();
    private Task maintainerTask = Task.CompletedTask;

    public ConnectionState CurrentConnectionState { get; private set; } 
    = ConnectionState.NotAvailable;

    /// <summary>
    /// The maintainer starts here, so connection attempts begin before anyone calls OpenAsync.
    /// </summary>
    public AsyncCommunication(SerialPortInfo serialPortInfo, CommunicationDescription description)
    {
        _port = serialPortInfo;
        deviceMaintainingConnectionFlag = new SafeFlag(false);
        deviceReadyFlag = new SafeFlag(false);
        deviceReadyEvent = new InterlockedManualResetEvent(false);
        deviceReadingDoneEvent = new InterlockedManualResetEvent(true);
        deviceWritingDoneEvent = new InterlockedManualResetEvent(true);
        deviceExitEvent = new InterlockedManualResetEvent(false);
        deviceDataChannel = Channel.CreateBounded<CommChannelData>(
            new BoundedChannelOptions(capacity: 16)
            {
                FullMode = BoundedChannelFullMode.Wait,
                AllowSynchronousContinuations = true,
            });
        deviceDataChannelWriter = deviceDataChannel.Writer;
        isDisposedFlag = new SafeFlag(false);
        statusObservable = new BehaviorSubject<ConnectionState>(ConnectionState.None);
        receivedDataObservable = new Subject<byte[]>();
        errorsObservable = new Subject<Exception>();

        cancellationTokenSource = new CancellationTokenSource();
        maintainerTask = Task.Run(()
            => MaintainerTask(cancellationTokenSource.Token));
    }
    /// <summary>
    /// Returns at once when already disposed; otherwise teardown runs before the flag is set.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (IsDisposed) return;
        await OnDisposingAsync(true);
        isDisposedFlag.Set();
    }
    /// <summary>
    /// Opens nothing itself. It returns Ok at once when the maintainer already holds the port,
    /// otherwise it waits on the ready event and reports a false wait result as Timedout.
    /// </summary>
    public async ValueTask<Result> OpenAsync(CancellationToken cancellationToken)
    {
        if (IsDisposed) return Result.ObjectDisposed(nameof(AsyncCommunication));

        if (deviceReadyFlag) return Result.Ok();

        bool waitResult = await deviceReadyEvent.WaitAsync(cancellationToken);
        if (!waitResult) return Result.Timedout("Timeout while waiting device become ready");

        return Result.Ok();
    }
    /// <summary>
    /// Completes immediately without touching the port, because only the maintainer opens and
    /// closes it.
    /// </summary>
    public ValueTask CloseAsync()
        => ValueTask.CompletedTask;

    /// <summary>
    /// Each received byte array is forwarded to the stream, and both the subscription and the
    /// stream are disposed with this instance.
    /// </summary>
    public void RegisterDataStream(IDataStream dataStream)
    {
        ReceivedBytes
            .Subscribe(e => dataStream.ReceiveData(e))
            .DisposeWith(disposables);

        dataStream.DisposeWith(disposables);
    }

    #region Write Extension
    /// <summary>
    /// Warning: This operation waits for writting completion from device.
    /// So operation could fail if device does not ACK data.
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="cancellationToken"></param>
    public async ValueTask<Result> WriteAsync(ReadOnlyMemory<byte> bytes, CancellationToken cancellationToken)
    {
        if (IsDisposed) return Result.ObjectDisposed(nameof(AsyncCommunication));

        // Wait for device until it becomes ready
        if (!deviceReadyFlag)
        {
            bool waitResult = await deviceReadyEvent.WaitAsync(cancellationToken);
            if (!waitResult) return Result.Timedout("Timeout deviceReadyEvent");
        }

        // ToArray copies the caller's memory, so the queued request does not depend on it. The
        // maintainer completes commChannelData.Task with true after a successful write and with
        // false on any failure.
        CommChannelData commChannelData = new CommChannelData(bytes.ToArray());
        try
        {
            // Waits here while 16 requests are already queued. Only cancellation of this enqueue
            // returns Error; once the request is queued, the token no longer affects this call.
            await deviceDataChannelWriter.WriteAsync(commChannelData, cancellationToken);
        }
        catch (OperationCanceledException canceledEx)
        {
            return Result.Error(canceledEx);
        }
        // Awaited without the token, so it returns only when the maintainer or disposal marks the
        // request done or failed.
        bool writeCompleted = await commChannelData.Task;

        return writeCompleted ? Result.Ok() : Result.InvalidOperation("Error while writing data");
    }
    #endregion

    #region Events Handlers
    /// <summary>
    /// Stops the connection loop and cancels the maintainer token, then completes the writer so no
    /// new requests enter. Every request still queued is failed, so its WriteAsync caller gets
    /// false instead of waiting. Subscriptions and registered streams are disposed last.
    /// </summary>
    private ValueTask OnDisposingAsync(bool disposing)
    {
        deviceMaintainingConnectionFlag.Reset();
        cancellationTokenSource.Cancel();
        deviceDataChannelWriter.Complete();
        while (deviceDataChannel.Reader.TryRead(out CommChannelData? pending))
            pending.SetFailed();
        disposables.Dispose();
        maintainerTask = Task.CompletedTask;
        return ValueTask.CompletedTask;
    }
    #endregion

    #region Maintainer Task
    /// <summary>
    /// Each pass of the outer loop is one connection attempt. A fresh SerialPortStream is built
    /// every time, and the handler is first detached from the previous one so old instances stop
    /// delivering data.
    /// </summary>
    private async Task MaintainerTask(CancellationToken cancellationToken)
    {
        ChannelReader<CommChannelData> reader = deviceDataChannel.Reader;
        SerialPortStream? communication = null;

        while (!cancellationToken.IsCancellationRequested)
        {
            if (communication != null)
                communication.DataReceived -= OnSerialDataReceived;
            communication = new SerialPortStream
            {
                BaudRate = 115200,
                DataBits = 8,
                Parity = RJCP.IO.Ports.Parity.None,
                StopBits = RJCP.IO.Ports.StopBits.One,
                PortName = Port.Name,
                ReadTimeout = 500,
                WriteTimeout = 10000,
                WriteBufferSize = 1024,
                ReadBufferSize = 1024
            };
            communication.DataReceived += OnSerialDataReceived;

            bool connectionAcquired = true;
            try
            {
                communication.Open();
                deviceMaintainingConnectionFlag.Set();
            }
            catch (Exception)
            {
                // On failure the half-built stream is closed if it got opened and is disposed
                // before the retry delay.
                if (communication.IsOpen)
                    communication.Close();
                connectionAcquired = false;
                await communication.DisposeAsync();
            }

            if (!connectionAcquired)
            {
                // A failed attempt reports HardwareMalfunction (suppressed while the state is
                // Disconnected) and then waits 1.5 s before the next attempt.
                InvokeConnectionStateChangedIfNotDisconnected(ConnectionState.HardwareMalfunction);
                await Task.Delay(1500);
            }
            else
            {
                using CancellationTokenSource maintainerCts
                    = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

                // The linked source lets a session end on its own, through maintainerCts.Cancel
                // when the port closes, without cancelling the outer loop; outer cancellation
                // still reaches it.
                while (deviceMaintainingConnectionFlag && !maintainerCts.IsCancellationRequested)
                {
                    try
                    {
                        // Each pass publishes readiness: the exit event is cleared, the ready flag
                        // and event are set, and Connected is reported, with repeats dropped by
                        // the state check.
                        deviceExitEvent.Reset();
                        deviceReadyFlag.Set();
                        deviceReadyEvent.Set();
                        InvokeConnectionStateChanged(ConnectionState.Connected);

                        while (!maintainerCts.IsCancellationRequested)
                        {
                            // Example: the device is unplugged and IsOpen turns false.
                            // Disconnected is reported and the session token is cancelled, both
                            // inner loops stop, and the later Released report is suppressed
                            // because the state is already Disconnected.
                            if (!communication.IsOpen)
                            {
                                InvokeConnectionStateChanged(ConnectionState.Disconnected);
                                maintainerCts.Cancel();
                                break;
                            }

                            /* true means device is busy because of writing driving so reading (which is blocking method) is not available */
                            bool isWritingToDevice = false;
                            // Throws OperationCanceledException when the session is cancelled,
                            // which the outer catch handles. A false result means disposal
                            // completed the channel, and the loop condition is checked again.
                            bool waitResult = await reader.WaitToReadAsync(maintainerCts.Token);
                            if (!waitResult)
                            {
                                continue;
                            }

                            // Drains every request available at this moment as one batch.
                            while (reader.TryRead(out CommChannelData? request))
                            {
                                // If connection is broken Win32 API not using signals and reports INVALID_HANDLE exception to synchronous methods.
                                // So we implicitly check connection with a CanWrite method.
                                if (!communication.CanWrite)
                                {
                                    request.SetFailed();
                                    continue;
                                }

                                try
                                {
                                    await communication.WriteAsync(request.Data, maintainerCts.Token);
                                    request.SetDone();
                                    //
                                    // If no writting operations started let reader so data from stream
                                    //
                                    if (!isWritingToDevice)
                                    {
                                        // deviceWritingDoneEvent stays reset from the first
                                        // successful write in a batch until that batch ends.
                                        deviceWritingDoneEvent.Reset();
                                        isWritingToDevice = true;
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    // Cancellation fails the current request and stops the batch;
                                    // requests still queued wait for the next session or for
                                    // disposal.
                                    request.SetFailed();
                                    break;
                                }
                                catch (Exception)
                                {
                                    // Any other write error fails only this request, and the batch
                                    // continues.
                                    request.SetFailed();
                                }
                            }
                            // Enable read thread of OS so it's able to get data if required
                            if (isWritingToDevice)
                                deviceWritingDoneEvent.Set();
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception escaping the session, including a cancelled
                        // WaitToReadAsync, restarts this loop, whose condition then decides
                        // whether the session ends.
                        continue;
                    }
                }
                // Session teardown: detach the handler, close and dispose the stream, report
                // Released unless the state is Disconnected, and drop readiness so callers wait
                // again. The exit and done events are left signalled.
                communication.DataReceived -= OnSerialDataReceived;
                if (communication.IsOpen)
                    communication.Close();
                await communication.DisposeAsync();
                InvokeConnectionStateChangedIfNotDisconnected(ConnectionState.Released);
                deviceReadyFlag.Reset();
                deviceReadyEvent.Reset();
                deviceExitEvent.Set();
                deviceReadingDoneEvent.Set();
                deviceWritingDoneEvent.Set();
            }
        }
    }
    /// <summary>
    /// Drops repeated states. Otherwise it updates CurrentConnectionState first, then raises the
    /// event and pushes to Status, both synchronously on the calling thread.
    /// </summary>
    private void InvokeConnectionStateChanged(ConnectionState newStatus)
    {
        if (CurrentConnectionState == newStatus)
            return;
        CurrentConnectionState = newStatus;
        ConnectionStatusChanged?.Invoke(this, newStatus);
        statusObservable.OnNext(newStatus);
    }
    #endregion

    /// <summary>
    /// Like InvokeConnectionStateChanged, but Disconnected is sticky: after Disconnected, failed
    /// reconnects (HardwareMalfunction) and Released are not reported until Connected changes the
    /// state.
    /// </summary>
    private void InvokeConnectionStateChangedIfNotDisconnected(ConnectionState newStatus)
    {
        if (CurrentConnectionState == newStatus)
            return;
        if (CurrentConnectionState == ConnectionState.Disconnected)
            return;
        CurrentConnectionState = newStatus;
        ConnectionStatusChanged?.Invoke(this, newStatus);
        statusObservable.OnNext(newStatus);
    }
}
