/*
 * BaseAsyncCommunication over a System.IO.Ports SerialPort. Each open builds a new port with fixed
 * settings on a thread-pool task, drains old input and attaches OnSerialPortDataReceived, which
 * reads the available bytes and publishes them through TriggerReceivedBytes. The connection status
 * is the port's IsOpen, which is false before the first open, and writes go to the port's
 * BaseStream. The base class runs these hooks one at a time and turns their exceptions into Result
 * values.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;

namespace DORNEVAN.Driver.ComPort
{
    /// <inheritdoc />
    public sealed class DotNetCommunication : BaseAsyncCommunication 
    {
        /// <summary>
        /// Null until the first open; each open replaces it with a new instance.
        /// </summary>
        private SerialPort? serialPort;
        
        /// <inheritdoc />
        public DotNetCommunication(SerialPortInfo serialPortInfo) 
            : base(serialPortInfo)
        {
        }

        /// <inheritdoc />
        protected override Task OnOpenAsync(CancellationToken cancellationToken)
        {
            var source = new TaskCompletionSource();
            // The blocking Open runs on the thread pool, and the returned task follows the source.
            // The token matters only before the work starts: if it is already cancelled, the
            // lambda never runs and the OnlyOnCanceled continuation cancels the source. Once the
            // work is running, the open is not interrupted.
            Task.Run(() =>
                     {
                         try
                         {
                             // The handler is taken off the previous port so it no longer delivers
                             // data after being replaced.
                             if (serialPort != null)
                             {
                                 serialPort.DataReceived -= OnSerialPortDataReceived;
                             }
                             
                             // ReadTimeout of 500 ms and WriteTimeout of 10 s apply to blocking
                             // calls on this port.
                             serialPort = new()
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
                             
                             serialPort.Open();
                             // Drops bytes left from before this session, so subscribers only see
                             // new data. They are read rather than discarded: off Windows the port
                             // raises DataReceived only once more bytes have come than it counted
                             // at Open, so after DiscardInBuffer the next reply would go unnoticed.
                             serialPort.ReadExisting();
                             serialPort.DiscardOutBuffer();
                             // Attached only after draining, so the handler sees only new data.
                             serialPort.DataReceived += OnSerialPortDataReceived;
                             
                             source.TrySetResult();
                         }
                         catch (Exception ex)
                         {
                             if (!source.Task.IsCompleted)
                                 source.TrySetException(ex);
                         }
                     }, cancellationToken).ContinueWith(_ => source.TrySetCanceled(cancellationToken),
                                                        CancellationToken.None,
                                                        TaskContinuationOptions.OnlyOnCanceled,
                                                        TaskScheduler.Default);

            return source.Task;
        }

        /// <inheritdoc />
        protected override Task OnCloseAsync()
        {
            // Runs on a thread-pool task and takes no token, so a close cannot be cancelled.
            var source = new TaskCompletionSource();
            Task.Run(() =>
                     {
                         try
                         {
                             if (serialPort!=null)
                             {
                                 serialPort.Close();
                                 serialPort.Dispose();
                                 serialPort.DataReceived -= OnSerialPortDataReceived;
                             }
                            
                             if (!source.Task.IsCompleted)
                                 source.SetResult();
                         }
                         catch (Exception ex)
                         {
                             if (!source.Task.IsCompleted)
                                 source.SetException(ex);
                         }
                     });
            
            return source.Task;
        }

        /// <inheritdoc />
        protected override async Task OnWriteAsync(ReadOnlyMemory<byte> bytes, CancellationToken cancellationToken)
        {
            // These throw instead of returning a Result; BaseAsyncCommunication.WriteAsync turns
            // them into Result.Error.
            if (serialPort == null)
                throw new NullReferenceException("Communication port is not created");
            if (!serialPort.IsOpen)
                throw new InvalidOperationException("Communication port is not opened");
           
            await serialPort.BaseStream.WriteAsync(bytes, cancellationToken);
        }

        /// <inheritdoc />
        protected override ValueTask OnDisposeAsync()
        {
            // Stream and port are disposed in separate calls, so a failure in the first does not
            // skip the second.
            if (serialPort != null)
            {
                DisposeBaseStream(serialPort);
                DisposePort(serialPort);
            }
            
            return ValueTask.CompletedTask;
        }
        
        /// <inheritdoc />
        protected override bool GetConnectionStatus()
        {
            // False before the first open; the base class asks this before each open, close and
            // write.
            if (serialPort == null)
                return false;
            
            return serialPort.IsOpen;
        }

        private void OnSerialPortDataReceived(object sender, SerialDataReceivedEventArgs ev)
        {
            // Reads from the port that raised the event, not from the field, which a later open
            // may have replaced.
            if(sender is not SerialPort serialPort)
                return;

            byte[] recBytes;
            // The port may be closed between the event and the read (closing while the device
            // still sends): the bytes are then dropped instead of ending the process.
            try
            {
                var bytesToRead = serialPort.BytesToRead;
                if (bytesToRead <= 0)
                    return;
                var bytesFromDevice = new byte[bytesToRead];
                var readed = serialPort.Read(bytesFromDevice, 0, bytesFromDevice.Length);
                // Copies only the bytes Read returned: if BytesToRead reports 12 and Read returns
                // 8, an 8-byte array is published.
                recBytes = bytesFromDevice.AsSpan(0, readed).ToArray();
            }
            catch (Exception e) when (e is ObjectDisposedException or InvalidOperationException)
            {
                return;
            }
            // Published outside the try, so exceptions thrown by subscribers are not swallowed by
            // the catch above.
            TriggerReceivedBytes(recBytes);
        }

        /// <summary>
        /// Errors are swallowed, such as the InvalidOperationException that SerialPort.BaseStream
        /// throws when the port is not open.
        /// </summary>
        internal static void DisposeBaseStream(SerialPort serialPort)
        {
            try
            {
                serialPort.BaseStream.Dispose();
            }
            catch
            {
                // ignored
            }
        }

        internal static void DisposePort(SerialPort serialPort)
        {
            try
            {
                serialPort.Dispose();
            }
            catch
            {
                // ignored
            }
        }
    }
}
