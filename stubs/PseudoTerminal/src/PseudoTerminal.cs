// Stand-in for the serial cable of a device (the USB virtual COM port, the CAN adapter's or the
// BLE dongle's port) on hosts without one: a pseudo-terminal pair opened through libc. The program
// opens PortName (the slave side) as its serial port; the stand-in holds the master side.
using System.Runtime.InteropServices;

namespace StandIns.Serial;

public sealed class PseudoTerminal : IDisposable
{
    private const int O_RDWR = 2;
    private const int O_NOCTTY = 0x100;
    private const int TCSANOW = 0;
    private const short POLLIN = 1;

    private readonly int master;
    private readonly int slave;
    private readonly Thread reader;
    private readonly List<byte> received = new();
    private volatile bool disposed;

    /// <summary>
    /// The path the program opens as its serial port (/dev/pts/N).
    /// </summary>
    public string PortName { get; }

    public PseudoTerminal()
    {
        master = posix_openpt(O_RDWR | O_NOCTTY);
        if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            throw new InvalidOperationException($"Unable to open a pseudo-terminal (errno {Marshal.GetLastPInvokeError()})");
        PortName = Marshal.PtrToStringAnsi(ptsname(master))!;

        // One slave descriptor stays open, raw, so the master never reads EIO while the program
        // has the port closed and nothing written is echoed back.
        slave = open(PortName, O_RDWR | O_NOCTTY);
        var termios = new byte[256];
        tcgetattr(slave, termios);
        cfmakeraw(termios);
        tcsetattr(slave, TCSANOW, termios);

        reader = new Thread(ReadLoop) { IsBackground = true, Name = "pty " + PortName };
        reader.Start();
    }

    /// <summary>
    /// The entry for this port in the serial port setting (DORNEVAN_SERIAL_PORTS).
    /// </summary>
    public string SettingEntry(ushort vid, ushort pid, string description) => $"{PortName},{vid:X4},{pid:X4},{description}";

    /// <summary>
    /// Sends bytes to the program, as the device would.
    /// </summary>
    public void Write(ReadOnlySpan<byte> bytes)
    {
        if (write(master, bytes.ToArray(), bytes.Length) != bytes.Length)
            throw new IOException($"Write to {PortName} failed (errno {Marshal.GetLastPInvokeError()})");
    }

    /// <summary>
    /// Takes the first count bytes the program wrote, waiting for them up to the timeout.
    /// </summary>
    public byte[] Read(int count, TimeSpan timeout)
    {
        var deadline = DateTime.UtcNow + timeout;
        lock (received)
        {
            while (received.Count < count)
            {
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !Monitor.Wait(received, left))
                    throw new TimeoutException($"{received.Count} of {count} bytes arrived on {PortName}");
            }

            var bytes = received.GetRange(0, count).ToArray();
            received.RemoveRange(0, count);
            return bytes;
        }
    }

    private void ReadLoop()
    {
        var buffer = new byte[4096];
        var fds = new PollFd { fd = master, events = POLLIN };
        while (!disposed)
        {
            if (poll(ref fds, 1, 50) <= 0 || (fds.revents & POLLIN) == 0) continue;
            var n = (int)read(master, buffer, buffer.Length);
            if (n <= 0) continue;
            lock (received)
            {
                received.AddRange(buffer.AsSpan(0, n).ToArray());
                Monitor.PulseAll(received);
            }
        }
    }

    public void Dispose()
    {
        if (disposed) return;
        disposed = true;
        reader.Join();
        close(slave);
        close(master);
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct PollFd
    {
        public int fd;
        public short events;
        public short revents;
    }

    [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
    [DllImport("libc")] private static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
    [DllImport("libc")] private static extern int close(int fd);
    [DllImport("libc", SetLastError = true)] private static extern nint read(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] private static extern nint write(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] private static extern int poll(ref PollFd fds, nuint nfds, int timeout);
    [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);
    [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
}
