/*
 * Synchronous ICommunication over a System.IO.Ports SerialPort with fixed settings and infinite
 * read and write timeouts. Four ManualResetEvents coordinate the threads: Open sets the ready
 * event that Write blocks on, reads and writes mark themselves busy with their own events, and
 * Close clears the ready event and briefly waits for the busy ones to clear before closing the
 * port. ReceivedBytes attaches to DataReceived only while subscribed and reads the available bytes
 * each time the event fires, sending read errors to Errors. Dispose closes the port, then disposes
 * it and the handles.
 */
using System;
using System.IO.Ports;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using DORNEVAN.Common;

namespace DORNEVAN.Driver.ComPort
{
    /// <summary>
    /// Provides with an opened and working serial port
    /// </summary>
    public sealed class CommSerialPort : ICommunication, IDisposable
    {
        /// <summary>
        /// This event and deviceWriteEvent are set while a read or write runs, so Close can wait
        /// for them to clear.
        /// </summary>
        private readonly ManualResetEvent deviceReadingEvent;
        private readonly ManualResetEvent deviceWriteEvent;
        /// <summary>
        /// Set by a successful Open and reset by Close; Write blocks on it.
        /// </summary>
        private readonly ManualResetEvent deviceReadyEvent;
        private readonly ManualResetEvent deviceExitEvent;

        private readonly SerialPort serialPort;
        private readonly Subject<Exception> errorsObservable;
        private readonly CommunicationDescription description;
        
        /// <inheritdoc />
        public IObservable<byte[]> ReceivedBytes { get; }

        /// <inheritdoc />
        public IObservable<Exception> Errors => errorsObservable;

        /// <inheritdoc />
        public string Port { get; }

        /// <inheritdoc />
        public bool IsOpened { get; private set; }

        /// <inheritdoc />
        public bool IsDisposed { get; private set; }

        /// <summary>
        ///     Creates a new instance with specified port and description
        /// </summary>
        /// <param name="port">port value</param>
        /// <param name="description">description</param>
        public CommSerialPort(string port, CommunicationDescription description)
        {
            Port = port;
            
            deviceReadingEvent = new (false);
            deviceWriteEvent = new (false);
            deviceReadyEvent = new(false);
            deviceExitEvent = new(false);
            
            // 115200 baud, 8 data bits, no parity, one stop bit; -1 is SerialPort.InfiniteTimeout,
            // so a blocking read or write never times out.
            serialPort = new()
            {
                BaudRate = 115200,
                DataBits = 8,
                Parity = Parity.None,
                StopBits = StopBits.One,
                PortName = port,
                ReadTimeout = -1,
                WriteTimeout = -1,
                WriteBufferSize = 1024,
                ReadBufferSize = 1024,
            };

            errorsObservable = new Subject<Exception>();
            
            // Cold: each subscriber attaches its own DataReceived handler when it subscribes and
            // detaches it on disposal, so nothing is read while no one listens.
            ReceivedBytes =
                Observable.Create<byte[]>(
                    obs =>
                    {
                        var dataResceivedObs = Observable
                            .FromEvent<SerialDataReceivedEventHandler, SerialDataReceivedEventArgs>(
                                h => (_, e) => h(e),
                                h => serialPort.DataReceived += h,
                                h => serialPort.DataReceived -= h);
                        var subscription = dataResceivedObs
                            .Subscribe(_ =>
                                       {
                                           // With PacketSize above zero, one read takes at most
                                           // one packet: with PacketSize 16 and 40 bytes waiting,
                                           // it reads 16 and leaves 24 in the driver buffer, while
                                           // with 10 waiting it reads all 10. PacketSize 0 reads
                                           // everything available.
                                           var needPackets = description.PacketSize > 0;
                                           var packetSize = description.PacketSize;
                                           try
                                           {
                                               var stillReceived = serialPort.BytesToRead;
                                               if (needPackets && stillReceived >= packetSize)
                                                   stillReceived = packetSize;
                                               
                                               var dataBits = new byte[stillReceived];
                                               // Marked busy before the read so Close waits for it.
                                               deviceReadingEvent.Set(); 
                                               var readed = serialPort.Read(dataBits, 0, stillReceived);
                                               
                                               // Read may return fewer bytes than asked for; only those are passed on.
                                               obs.OnNext(dataBits.AsSpan(0, readed).ToArray());
                                           }
                                           catch (Exception e)
                                           {
                                               // Read errors go to Errors, not to the subscriber's
                                               // OnError, so the subscription keeps working.
                                               errorsObservable.OnNext(e);
                                           }
                                           finally
                                           {
                                               deviceReadingEvent.Reset();
                                           }
                                       }, obs.OnError);

                        // Disposing completes the subscriber before the handler is detached.
                        return Disposable.Create(() =>
                        {
                            obs.OnCompleted();
                            subscription.Dispose();
                        });
                    });
        }
        
        /// <inheritdoc />
        public void Dispose()
        {
            if(IsDisposed)
                return;
            
            OnDisposing(true);
            
            // Set only after cleanup, so the Close call inside OnDisposing still passes its
            // disposed check.
            IsDisposed = true;
        }

        /// <inheritdoc />
        public OpenPortResult Open()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(nameof(CommSerialPort));

            // Checks the real port first; an open port returns AlreadyOpened without touching the
            // events.
            if (serialPort.IsOpen)
                return OpenPortResult.AlreadyOpened;
            
            try
            {
                if (!IsOpened)
                {
                    serialPort.Open();
                    deviceReadyEvent.Set();
                    IsOpened = serialPort.IsOpen;
                }
            }
            catch
            {
                // Any exception from SerialPort.Open maps to NotAccessible; the ready event was
                // not set, so writers keep waiting.
                return OpenPortResult.NotAccessible;
            }
            
            return OpenPortResult.Success;
        }

        /// <inheritdoc />
        public void Close()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(nameof(CommSerialPort));

            // Reset the ready event first so new writes block, then wait up to 1.5 s for a read or
            // write in progress to end (both events cleared); an idle port does not wait.
            deviceExitEvent.Set();
            deviceReadyEvent.Reset();
            SpinWait.SpinUntil(() => !deviceReadingEvent.WaitOne(0) && !deviceWriteEvent.WaitOne(0), 1500);
            
            if (IsOpened)
            {
                if (serialPort.IsOpen)
                    serialPort.Close();

                IsOpened = serialPort.IsOpen;
            }
        }

        /// <inheritdoc />
        public Result Write(ReadOnlySpan<byte> bytes)
        {
            if (IsDisposed)
                return Result.ObjectDisposed(nameof(CommSerialPort));

            // WaitOne with no timeout blocks until the ready event is set, so a Write before Open,
            // or after Close, waits for the next Open.
            if (deviceReadyEvent.WaitOne())
            {
                try
                {
                    deviceWriteEvent.Set();
                    serialPort.BaseStream.Write(bytes);
                    return Result.Ok();
                }
                catch (Exception ex)
                {
                    // Failures are reported twice: on Errors and in the returned Result.
                    errorsObservable.OnNext(ex);
                    return Result.Error(ex);
                }
                finally
                {
                    // Dispose may have closed the handle while this write ran, and resetting a
                    // closed handle would throw.
                    if(!deviceWriteEvent.SafeWaitHandle.IsClosed)
                        deviceWriteEvent.Reset();
                }
            }
            
            return Result.InvalidOperation("Device not ready to write request");
        }

        /// <summary>
        /// Close runs first, giving a read or write in progress up to 1.5 s before the port and
        /// wait handles are disposed.
        /// </summary>
        private void OnDisposing(bool disposing)
        {
            // Close
            Close();
            
            try
            {
                serialPort.BaseStream.Dispose();
                serialPort.Dispose();
            }
            catch
            {
                // ignored
            }

            // Wait-Handles
            deviceReadingEvent.Dispose();
            deviceWriteEvent.Dispose();
            deviceReadyEvent.Dispose();
            deviceExitEvent.Dispose();
        }
    }
}
