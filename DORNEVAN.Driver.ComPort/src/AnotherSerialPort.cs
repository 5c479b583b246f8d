/*
 * Drives a Windows serial port through raw Win32 calls and publishes incoming bytes as arrays on
 * ReceivedBytes. The constructor creates four manual-reset events and starts a reader worker at
 * once. The worker idles until Open configures the port at 115200 baud, 8 data bits, one stop bit
 * and no parity, and then sets the ready event. While ready stays set, the worker keeps arming an
 * overlapped WaitCommEvent and then drains the port one byte at a time into a batch. Close clears
 * the ready event before closing the handle, and disposal sets the exit event, waits for the
 * worker, then releases the shared events.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Collections;
using Vanara.PInvoke;
using static Vanara.PInvoke.Kernel32;
using Subject = System.Reactive.Subjects.Subject<byte[]>;
using System.Reactive.Subjects;

namespace DORNEVAN.Driver.ComPort;

/// <summary>
/// Windows-only because every operation goes through Kernel32 handles, events and overlapped I/O.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class AnotherSerialPort : ICommunication
{
    /// <summary>
    /// Manual-reset events shared with the worker, all created non-signalled: reading is set by the
    /// worker when it starts a receive cycle, ready is set by Open and cleared by Close, and exit
    /// is set only during disposal.
    /// </summary>
    private readonly SafeEventHandle deviceReadingEvent;
    private readonly SafeEventHandle deviceWriteEvent;
    private readonly SafeEventHandle deviceReadyEvent;
    private readonly SafeEventHandle deviceExitEvent;
    /// <summary>
    /// HFILE.NULL means no port is open. Open uses it to detect AlreadyOpened, and every failure
    /// path restores it so a later Open can retry.
    /// </summary>
    private HFILE serialHandle = HFILE.NULL;
    private readonly Subject bytesReadObservable;
    private readonly System.Reactive.Subjects.Subject<Exception> errorsObservable;
    private readonly Task asyncReaderTask;
    public IObservable<byte[]> ReceivedBytes => bytesReadObservable;
    public IObservable<Exception> Errors => errorsObservable;
    public string Port { get; }
    public bool IsOpened { get; private set; }
    public bool IsDisposed { get; private set; }
    /// <summary>
    /// Throws on a null port name. The worker starts here, before any port exists, and stays
    /// blocked on the ready/exit pair until Open or Dispose signals one of them.
    /// </summary>
    public AnotherSerialPort(string port)
    {
        Port = port ?? throw new ArgumentNullException(nameof(port));
        deviceReadingEvent = CreateEvent(null, true, false, null);
        deviceWriteEvent = CreateEvent(null, true, false, null);
        deviceReadyEvent = CreateEvent(null, true, false, null);
        deviceExitEvent = CreateEvent(null, true, false, null);
        bytesReadObservable = new Subject();
        errorsObservable = new System.Reactive.Subjects.Subject<Exception>();
        asyncReaderTask = TaskEx.RunThreadTask(AsyncPortReaderWorkerTask);
    }
    /// <summary>
    /// A second call returns at once. IsDisposed is set only after teardown, so the Close inside
    /// OnDisposing still passes its disposed check instead of throwing.
    /// </summary>
    public void Dispose()
    {
        if (IsDisposed) return;
        OnDisposing(true);
        IsDisposed = true;
    }
    public OpenPortResult Open()
    {
        if (IsDisposed) throw new ObjectDisposedException(nameof(AnotherSerialPort));
        if (serialHandle != HFILE.NULL) return OpenPortResult.AlreadyOpened;
        // The \\.\ prefix opens the port by device name, so "COM3" becomes \\.\COM3.
        // FileShare.None makes the handle exclusive, and FILE_FLAG_OVERLAPPED is needed because
        // the worker issues WaitCommEvent and ReadFile with OVERLAPPED structures.
        serialHandle = CreateFile(@"\\.\" + Port,
            Kernel32.FileAccess.GENERIC_READ | Kernel32.FileAccess.GENERIC_WRITE,
            System.IO.FileShare.None, null, System.IO.FileMode.Open,
            FileFlagsAndAttributes.FILE_FLAG_OVERLAPPED, HFILE.NULL);
        if (serialHandle == HFILE.INVALID_HANDLE_VALUE)
        {
            serialHandle = HFILE.NULL;
            return OpenPortResult.NotAccessible;
        }
        // DCBlength must hold the structure size before GetCommState. The current settings are
        // read first so that only baud rate, byte size, stop bits and parity are overwritten.
        DCB serialParams = new DCB { DCBlength = (uint)Marshal.SizeOf<DCB>() };
        if (!GetCommState(serialHandle, ref serialParams))
        {
            CloseHandle(serialHandle);
            serialHandle = HFILE.NULL;
            return OpenPortResult.NotAccessible;
        }
        serialParams.BaudRate = 115200;
        serialParams.ByteSize = 8;
        serialParams.StopBits = StopBits.ONESTOPBIT;
        serialParams.Parity = Vanara.PInvoke.Kernel32.Parity.NOPARITY;
        if (!SetCommState(serialHandle, ref serialParams))
        {
            CloseHandle(serialHandle);
            serialHandle = HFILE.NULL;
            return OpenPortResult.NotAccessible;
        }
        // With these values a one-byte ReadFile completes either when a byte arrives or after
        // roughly 100 ms with zero bytes, and that zero count is what ends the worker's drain
        // loop; writes time out after 500 ms.
        COMMTIMEOUTS timeouts = new COMMTIMEOUTS
        {
            ReadIntervalTimeout = 10,
            ReadTotalTimeoutConstant = 100,
            ReadTotalTimeoutMultiplier = 0,
            WriteTotalTimeoutConstant = 500,
            WriteTotalTimeoutMultiplier = 0
        };
        if (!SetCommTimeouts(serialHandle, ref timeouts))
        {
            CloseHandle(serialHandle);
            serialHandle = HFILE.NULL;
            return OpenPortResult.NotAccessible;
        }
        // Only receive-character and transmit-empty events will complete the worker's
        // WaitCommEvent.
        if (!SetCommMask(serialHandle, COMM_EVT_MASK.EV_RXCHAR | COMM_EVT_MASK.EV_TXEMPTY))
        {
            CloseHandle(serialHandle);
            serialHandle = HFILE.NULL;
            return OpenPortResult.NotAccessible;
        }
        // Ready is signalled last, so the worker starts using the handle only once it is fully
        // configured.
        deviceReadyEvent.Set();
        IsOpened = true;
        return OpenPortResult.Success;
    }
    /// <summary>
    /// Resetting ready first keeps the worker from arming a new cycle on a handle that is about to
    /// close. The wait below is a wait-all over the reading and write events.
    /// </summary>
    public void Close()
    {
        if (IsDisposed) throw new ObjectDisposedException(nameof(AnotherSerialPort));
        if (!IsOpened) return;
        ResetEvent(deviceReadyEvent);
        // Wait for pending events to complete
        WAIT_STATUS status = Vanara.PInvoke.Kernel32.WaitForMultipleObjects(
            new[] { deviceReadingEvent, deviceWriteEvent },
            true,
            unchecked(Kernel32.INFINITE));
        CloseHandle(serialHandle);
        serialHandle = HFILE.NULL;
        IsOpened = false;
    }
    /// <summary>
    /// Completes ReceivedBytes and closes the port, and only then signals the worker; the disposing
    /// argument is not read.
    /// </summary>
    private void OnDisposing(bool disposing)
    {
        bytesReadObservable.OnCompleted();
        bytesReadObservable.Dispose();
        Close();
        // The reader thread exits once the exit event is set; its handles are released afterwards.
        SetEvent(deviceExitEvent);
        asyncReaderTask.Wait();
        deviceReadingEvent.Dispose();
        deviceWriteEvent.Dispose();
        deviceReadyEvent.Dispose();
        deviceExitEvent.Dispose();
    }
    /// <summary>
    /// Runs until the exit event fires. Each of its two OVERLAPPED structures owns a local
    /// manual-reset event: one completes WaitCommEvent and the other completes each single-byte
    /// ReadFile. Both structures are locals whose addresses are handed to the kernel, so they stay
    /// valid for the whole life of this method.
    /// </summary>
    private unsafe void AsyncPortReaderWorkerTask()
    {
        SafeEventHandle localDeviceReadEvent = CreateEvent(null, true, false, null);
        NativeOverlapped localOverlappedRead = new NativeOverlapped()
        {
            EventHandle = localDeviceReadEvent.DangerousGetHandle(),
            OffsetHigh = 0,
            OffsetLow = 0,
            InternalHigh = IntPtr.Zero,
            InternalLow = IntPtr.Zero
        };

        SafeEventHandle localDeviceNoDataBlockEvent = CreateEvent(null, true, false, null);
        NativeOverlapped localOverlappedBlock = new NativeOverlapped()
        {
            EventHandle = localDeviceNoDataBlockEvent.DangerousGetHandle(),
            OffsetHigh = 0,
            OffsetLow = 0,
            InternalHigh = IntPtr.Zero,
            InternalLow = IntPtr.Zero
        };

        // Array order fixes the wait indices: WAIT_OBJECT_0 is the first entry, and WAIT_OBJECT_0
        // + 1 is the exit event in both arrays.
        SafeEventHandle[] waitEventsReadyBlocker = new[]
        {
            deviceReadyEvent,
            this.deviceExitEvent
        };

        SafeEventHandle[] waitNoDataReceivedBlocker = new[]
        {
            localDeviceReadEvent,
            this.deviceExitEvent
        };

        bool exitCondition = false;
        COMM_EVT_MASK commEvents = default;
        while (!exitCondition)
        {
            // Await for start work event or end work event
            WAIT_STATUS waitStatus = Vanara.PInvoke.Kernel32.WaitForMultipleObjects(waitEventsReadyBlocker, false, Kernel32.INFINITE);
            if (waitStatus == WAIT_STATUS.WAIT_TIMEOUT)
            {
            }
            else if (waitStatus == WAIT_STATUS.WAIT_OBJECT_0 + 1)
            {
                // Exit task requested
                exitCondition = true;
            }
            else
            {
                // Device ready signal
                SetEvent(deviceReadingEvent);
                // Wait for any COMM event like EV_RXCHAR or EV_TXEMPTY
                bool initialCommEventResult = WaitCommEvent(serialHandle, ref commEvents, &localOverlappedRead);
                // Wait either for WaitCommEvent return and signaled or EXIT was signaled 
                waitStatus = Vanara.PInvoke.Kernel32.WaitForMultipleObjects(waitNoDataReceivedBlocker, false, Kernel32.INFINITE);
                // Index 0 means the overlapped WaitCommEvent finished. GetCommMask then overwrites
                // commEvents, and a value of exactly EV_TXEMPTY resets the read event and goes
                // back to the ready wait without reading.
                if (waitStatus == WAIT_STATUS.WAIT_OBJECT_0)
                {
                    if (GetCommMask(serialHandle, ref commEvents))
                    {
                        // Transmit buffer empty, nothing to read
                        if (commEvents == COMM_EVT_MASK.EV_TXEMPTY)
                        {
                            // A manual-reset event must be cleared explicitly, or the next wait on
                            // it would return immediately.
                            ResetEvent(localDeviceReadEvent);
                            continue;
                        }
                        // Received data
                        else
                        {
                            // Drains the port byte by byte: each pass either appends a byte or
                            // gets a zero count, and zero ends the loop. For example, five
                            // arriving bytes give five appends and then one empty timed-out read,
                            // and one five-byte array is published.
                            uint bytesTransferred = 0;
                            TempFixedList<byte> recData = new TempFixedList<byte>(60);
                            do
                            {
                                byte data = 0;
                                // Cleared before every read, so the wait below can only be
                                // released by this read's completion.
                                ResetEvent(localDeviceNoDataBlockEvent);
                                if (!ReadFile(serialHandle, &data, 1, &bytesTransferred, &localOverlappedBlock))
                                {
                                    Win32Error errorStatus = Vanara.PInvoke.Kernel32.GetLastError();
                                    // ERROR_IO_PENDING is the usual overlapped outcome. The byte
                                    // is only kept once GetOverlappedResult reports a non-zero
                                    // transfer.
                                    if (errorStatus == unchecked((uint)Win32Error.ERROR_IO_PENDING))
                                    {
                                        // Read is pending
                                        {
                                            WAIT_STATUS noDataWaitStatus = Vanara.PInvoke.Kernel32.WaitForSingleObject(localDeviceNoDataBlockEvent, Kernel32.INFINITE);
                                            if (noDataWaitStatus == WAIT_STATUS.WAIT_OBJECT_0)
                                            {
                                                // If noDataBlockEvent was signaled we could finish read operation
                                                // If no data available -> bytesTransferred == 0
                                                if (GetOverlappedResult(serialHandle, &localOverlappedBlock, out bytesTransferred, false))
                                                {
                                                    if (bytesTransferred != 0)
                                                        recData.Add(data);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (bytesTransferred != 0)
                                {
                                    // ReadFile completed synchronously and has already filled data
                                    // and the count.
                                    recData.Add(data);
                                }
                            } while (bytesTransferred != 0);

                            // Empty batches are not published, so a wake-up that finds no readable
                            // bytes emits nothing.
                            if (!recData.Empty)
                                bytesReadObservable.OnNext(recData.AsSpan().ToArray());
                        }
                    }
                }
                // Exit task requested
                if (waitStatus == WAIT_STATUS.WAIT_OBJECT_0 + 1)
                {
                    // Exit was signalled while WaitCommEvent was armed, so the reading event is
                    // cleared before the loop ends.
                    ResetEvent(deviceReadingEvent);
                    exitCondition = true;
                }
            }
        }
        // The local events are disposed only after the loop, so they outlive every overlapped call
        // that referenced them.
        localDeviceReadEvent.Dispose();
        localDeviceNoDataBlockEvent.Dispose();
    }
}
