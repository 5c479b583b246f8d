/*
 * Turns a subclass's open, close, write and status hooks into async operations that report
 * cancellation, timeout and failure as Result values, while CloseAsync swallows errors. Three
 * flags and three ManualResetEvents carry the shared state. During a close, OpenAsync waits on the
 * disconnected event. When the port is not open, CloseAsync and WriteAsync wait on the connected
 * event that a successful open sets. Each wait is capped at 3.5 s, and two one-slot semaphores run
 * opens one at a time and writes one at a time. Status changes go to ConnectionStatusChanged and
 * the Status subject, and bytes a subclass reports reach ReceivedBytes subscribers, including
 * registered data streams.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;

// ReSharper disable RedundantOverriddenMember

namespace DORNEVAN.Driver.ComPort
{
    /// <summary>
    /// Template for async port drivers: subclasses supply open, close, write and status, and this
    /// class keeps concurrent open, close and write calls from overlapping by using a flag plus an
    /// event per operation, and a semaphore so that one open and one write run at a time.
    /// </summary>
    public abstract class BaseAsyncCommunication : IAsyncCommunication, IAsyncDisposable
    {
        private readonly SafeFlag deviceWriteRequested = new (false);
        private readonly ManualResetEvent deviceWriteEventDone = new (false);
        /// <summary>
        /// One slot, so WriteAsync callers take turns running OnWriteAsync; a caller that cannot
        /// get the slot within 3.5 s returns Timedout.
        /// </summary>
        private readonly SemaphoreSlim deviceWriteLock = new (1, 1);
        
        private readonly SafeFlag deviceConnectRequested = new (false);
        /// <summary>
        /// Reset when an open starts or fails and when a close ends, and set only after OnOpenAsync
        /// succeeds; callers that find the port not open wait on it.
        /// </summary>
        private readonly ManualResetEvent deviceConnectedEvent = new (false);
        private readonly SemaphoreSlim deviceConnectLock = new (1, 1);
        
        private readonly SafeFlag deviceDisconnectRequested = new (false);
        /// <summary>
        /// Starts signalled because a new instance is not connected; a successful open resets it,
        /// and a failed open or any finished close sets it again.
        /// </summary>
        private readonly ManualResetEvent deviceDisconnectedEvent = new (true);
        
        private readonly CompositeDisposable disposables = new ();
        private readonly ConcurrentDictionary<IDataStream, IDisposable> dataStreams = new();
        /// <summary>
        /// Starts at None and hands its latest value to each new subscriber; CurrentConnectionState
        /// reads the same value.
        /// </summary>
        private readonly BehaviorSubject<ConnectionState> statusObservable = new(ConnectionState.None);
        private readonly Subject<byte[]> bytesReadObservable = new();
        private readonly Subject<Exception> errorsObservable = new();
        private readonly SerialPortInfo serialPortInfo;
        
        private volatile int isDisposed = 0;
        
        /// <inheritdoc cref="BaseAsyncCommunication"/>
        protected BaseAsyncCommunication(SerialPortInfo serialPortInfo)
        {
            this.serialPortInfo = serialPortInfo ?? throw new ArgumentNullException(nameof(serialPortInfo));
        }
        
        /// <inheritdoc />
        public async ValueTask DisposeAsync()
        {
            // The first call moves the counter to 1 and proceeds; every later or concurrent call
            // sees 2 or more and returns at once.
            if (Interlocked.Increment(ref isDisposed) > 1)
                return;
            
            // Only an open port is closed, which also avoids CloseAsync's 3.5 s wait for the
            // connected event on a port that is not open.
            var connectionStatus = GetConnectionStatus();
            if (connectionStatus)
                await CloseAsync();

            // Ends every data-stream subscription and disposes each registered stream that
            // implements IDisposable, since RegisterDataStream adds both here.
            if (disposables.Count > 0)
                disposables.Dispose();

            await OnDisposeAsync();
        }
        
        /// <inheritdoc />
        public void RegisterDataStream(IDataStream dataStream)
        {
            // The subscription goes into disposables so DisposeAsync ends it, and into dataStreams
            // keyed by the stream so UnregisterDataStream can find it. Registering the same stream
            // again replaces the dictionary entry, while the earlier subscription stays in
            // disposables and keeps delivering until disposal.
            var subscription = ReceivedBytes.Subscribe(e => dataStream.ReceiveData(e)).DisposeWith(disposables);
            dataStreams[dataStream] = subscription;
            // The stream is disposed only with the whole instance; UnregisterDataStream leaves it
            // in disposables.
            if (dataStream is IDisposable disposable) disposable.DisposeWith(disposables);
        }

        /// <inheritdoc />
        public void UnregisterDataStream(IDataStream dataStream)
        {
            // Only the subscription ends here; the stream is not disposed by this call.
            if (dataStreams.TryRemove(dataStream, out var subscription))
                disposables.Remove(subscription);
        }

        /// <inheritdoc />
        public async ValueTask<Result> OpenAsync(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled("Open port operation cancelled by user", cancellationToken);
            
            // Whether the close signals the event or the 3.5 s limit passes, the method goes on to
            // the status check.
            if (deviceDisconnectRequested)
            {
                // Waiting for Disconnect finished
                TimeSpan timeoutBeforeDisconnectEvent = TimeSpan.FromMilliseconds(3500); 
                await deviceDisconnectedEvent
                    .ToTask(timeoutBeforeDisconnectEvent, cancellationToken)
                    .FreeContext();
            }
            
            var connectionStatus = GetConnectionStatus();
            if (connectionStatus)
                return Result.Ok();
            
            // Another open is running. If it succeeds, its signal and the status check return Ok
            // here. If it fails, the event stays reset and this call returns Timedout after 3.5 s;
            // only a signal followed by a closed port falls through to a new attempt under the
            // lock.
            if (deviceConnectRequested)
            {
                // Waiting for Connected event
                TimeSpan timeoutBeforeReadyEvent = TimeSpan.FromMilliseconds(3500); 
                var waitReadyResult = await deviceConnectedEvent
                    .ToTask(timeoutBeforeReadyEvent, cancellationToken)
                    .FreeContext();
                 
                if (!waitReadyResult)
                {
                    //Timed out while waiting for device state: READY\r\n
                    return Result.Timedout("Timed out while waiting for device state: READY");
                }
                
                connectionStatus = GetConnectionStatus();
                if (connectionStatus)
                    return Result.Ok();
            }
            
            // One open runs at a time: the lock is taken (up to 3.5 s) and the status checked again;
            // the flag then marks the open as in progress before the subclass call.
            bool connectLockTaken;
            try
            {
                // WaitAsync returns false when the 3.5 s pass and throws when the token is
                // cancelled; both cases become Result values below.
                connectLockTaken = await deviceConnectLock
                    .WaitAsync(TimeSpan.FromMilliseconds(3500), cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return Result.Cancelled("Open port operation cancelled by user", cancellationToken);
            }

            if (!connectLockTaken)
                return Result.Timedout("Timed out while waiting for device state: READY");

            // Checked again because an open that held the lock may have finished while this call
            // waited. This early return must release the lock itself, as the try below is not yet
            // entered.
            if (GetConnectionStatus())
            {
                deviceConnectLock.Release();
                return Result.Ok();
            }

            deviceConnectRequested.Set();
            // Reset so that callers arriving now wait for this attempt, not for a signal left by
            // an earlier open.
            deviceConnectedEvent.Reset();
            
            try
            {
                await OnOpenAsync(cancellationToken).FreeContext();
                                
                // Status is published before the connected event is set, so a writer or closer
                // woken by the event already sees Connected.
                TriggerChangeStatus(ConnectionState.Connected);
                deviceConnectedEvent.Set();
                deviceDisconnectedEvent.Reset();
                
                return Result.Ok();
            }
            catch (Exception ex)
            {
                // Any exception from OnOpenAsync, cancellation included, comes back as
                // Result.Error rather than Cancelled, and the port counts as disconnected again.
                TriggerChangeStatus(ConnectionState.ConnectError);
                deviceConnectedEvent.Reset();
                deviceDisconnectedEvent.Set();
                
                return Result.Error(ex);
            }
            finally
            {
                // Runs on success and failure, so the flag never stays set and the next opener can
                // take the lock.
                deviceConnectRequested.Reset();
                deviceConnectLock.Release();
            }
        }

        /// <inheritdoc />
        public async ValueTask CloseAsync()
        {
            var connectionStatus = GetConnectionStatus();
            if (connectionStatus)
            {
                // Open and a close is already running: if it finishes within 3.5 s this call
                // returns; on timeout it goes on and runs OnCloseAsync itself.
                if (deviceDisconnectRequested)
                {
                    // Waiting for Disconnect finished
                    TimeSpan timeoutBeforeDisconnectEvent = TimeSpan.FromMilliseconds(3500); 
                    var waitDisconnectResult = await deviceDisconnectedEvent
                        .ToTask(timeoutBeforeDisconnectEvent)
                        .FreeContext();

                    if (waitDisconnectResult)
                        return;
                    
                    //Timed out while waiting for device state: DISCONNECTED\r\n
                }
            }

            // Not open: wait up to 3.5 s in case an open is running, then close in any case, so
            // OnCloseAsync also runs on a port that was never opened.
            if (!connectionStatus)
            {
                // Waiting for Connected event
                TimeSpan timeoutBeforeReadyEvent = TimeSpan.FromMilliseconds(3500); 
                await deviceConnectedEvent
                    .ToTask(timeoutBeforeReadyEvent)
                    .FreeContext();
            }
            
            // While set, OpenAsync and CloseAsync wait on the disconnected event, which a
            // successful open left reset.
            deviceDisconnectRequested.Set();
            try
            {
                await OnCloseAsync().FreeContext();
                
                // Reached only if OnCloseAsync did not throw; a failed close leaves
                // CurrentConnectionState as it was.
                TriggerChangeStatus(ConnectionState.Disconnected);
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                deviceDisconnectRequested.Reset();
                deviceDisconnectedEvent.Set();
                deviceConnectedEvent.Reset();
            }
        }

        /// <inheritdoc />
        public async ValueTask<Result> WriteAsync(ReadOnlyMemory<byte> bytes, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled("Write operation cancelled by user", cancellationToken);

            var connectionStatus = GetConnectionStatus();
            if (!connectionStatus)
            {
                // Waiting for Connected event
                TimeSpan timeoutBeforeReadyEvent = TimeSpan.FromMilliseconds(3500); 
                // When the event signals in time, the write goes on to the lock without reading
                // the status again.
                var waitReadyResult = await deviceConnectedEvent
                    .ToTask(timeoutBeforeReadyEvent, cancellationToken)
                    .FreeContext();
                
                if (!waitReadyResult)
                    return Result.Timedout("Timed out while waiting for device state: READY");
            }

            {
                TimeSpan timeoutBeforeWriteEvent = TimeSpan.FromMilliseconds(3500);
                bool waitWriteResut;
                try
                {
                    // After 3.5 s without the slot this returns Timedout; a cancelled token makes
                    // WaitAsync throw, which is mapped to Cancelled.
                    waitWriteResut = await deviceWriteLock
                        .WaitAsync(timeoutBeforeWriteEvent, cancellationToken)
                        .ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return Result.Cancelled("Write operation cancelled by user", cancellationToken);
                }
                
                if (!waitWriteResut)
                    return Result.Timedout("Timed out while waiting for device state: WRITE");
            }
            
            deviceWriteRequested.Set();
            deviceWriteEventDone.Reset();
            
            try
            {
                // Exceptions from OnWriteAsync, cancellation included, come back as Result.Error.
                await OnWriteAsync(bytes, cancellationToken).FreeContext();
                return Result.Ok();
            }
            catch (Exception ex)
            {
                // Error write request
                return Result.Error(ex);
            }
            finally
            {
                // The write lock is released on every exit, so a waiting writer goes on even if
                // this write failed.
                deviceWriteEventDone.Set();
                deviceWriteRequested.Reset();
                deviceWriteLock.Release();
            }
        }
        
        /// <inheritdoc />
        protected virtual ValueTask OnDisposeAsync()
        {
            return ValueTask.CompletedTask;
        }
        
        /// <inheritdoc />
        public IObservable<ConnectionState> Status
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => statusObservable;
        }

        /// <inheritdoc />
        public IObservable<byte[]> ReceivedBytes
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => bytesReadObservable;
        }

        /// <inheritdoc />
        public IObservable<Exception> Errors
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => errorsObservable;
        }

        /// <inheritdoc />
        public SerialPortInfo Port
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => serialPortInfo;
        }
        
        /// <inheritdoc />
        public bool IsOpened
        {
            // Asks the subclass each time instead of reading CurrentConnectionState, so the two
            // can differ, for example after a close that threw and left the status at Connected.
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => GetConnectionStatus();
        }

        /// <inheritdoc />
        public bool IsDisposed
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => isDisposed > 0;
        }

        /// <inheritdoc />
        public ConnectionState CurrentConnectionState
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => statusObservable.Value;
        }

        /// <inheritdoc />
        public event SyncEventHandler<IAsyncCommunication, ConnectionState>? ConnectionStatusChanged;
        
        /// <summary>
        ///     Write parsed bytes
        /// </summary>
        /// <param name="bytes">parsed bytes</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>~<see cref="Result"/>~</returns>
        protected abstract Task OnWriteAsync(ReadOnlyMemory<byte> bytes, CancellationToken cancellationToken);
        /// <summary>
        ///     Attempts to open port
        /// </summary>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>~<see cref="Result"/>~</returns>
        protected abstract Task OnOpenAsync(CancellationToken cancellationToken);

        /// <summary>
        ///     Attempts to close port
        /// </summary>
        /// <returns>~<see cref="Result"/>~</returns>
        protected abstract Task OnCloseAsync();

        /// <summary>
        ///     Returns current connection status
        /// </summary>
        /// <returns>true if connected; otherwise; false</returns>
        protected abstract bool GetConnectionStatus();
        
        /// <summary>
        ///     Trigger for change connection status
        /// </summary>
        /// <param name="newStatus">new connection status</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected void TriggerChangeStatus(ConnectionState newStatus)
        {
            // Same-state calls publish nothing, so None, Connected, Connected sends Connected
            // once. The event handlers run before the subject's observers, both on the calling
            // thread.
            if (CurrentConnectionState == newStatus) return;
            ConnectionStatusChanged?.Invoke(this, newStatus);
            statusObservable.OnNext(newStatus);
        }

        /// <summary>
        /// Subclasses call this from their receive path; each array goes synchronously to every
        /// ReceivedBytes subscriber, registered data streams included.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected void TriggerReceivedBytes(byte[] bytes) => bytesReadObservable.OnNext(bytes);
    }
}
