using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using Author.GlobalConf;
using DORNEVAN.Common;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport;
using DORNEVAN.Transport.Can.CanProg;
using Microsoft.Extensions.DependencyInjection;
using StandIns.Serial;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// Shares the serial-port setting collection, so tests that set the same process-wide environment
/// variable never run in parallel.
/// </summary>
[Collection(SerialPortSettingCollection.Name)]
public sealed class CanTransportTests
{
    private const ushort StmVid = 0x0483, StmPid = 0x5740;

    /// <summary>
    /// The CAN manager as the app gets it: the registration point registered with the provider,
    /// then the manager asked for by the CAN interface, and the device it finds.
    /// </summary>
    private static async Task<ILowLevelDevice> FindCanDevice(ServiceProvider services)
    {
        var provider = services.GetRequiredService<IDeviceManagerProvider>();
        provider.RegisterProvider(new CanProgDeviceRegistrationPoint());
        var manager = provider.GetDeviceManager(PHY_IFACE_TYPE.PHY_CAN);
        // Subscribed before scanning starts, so the first found device is not missed.
        var found = manager.DeviceFound.FirstAsync().Timeout(TimeSpan.FromSeconds(5)).ToTask();
        Assert.True(await manager.SignalStartScanningAsync(CancellationToken.None));
        return await found;
    }

    private static ServiceProvider Services(Adapter adapter)
    {
        // Process-wide: lists the adapter's pseudo-terminal under the STM ids.
        Environment.SetEnvironmentVariable(PortsEnumerator.SerialPortsVariable, adapter.SettingEntry);
        return new ServiceCollection()
            .AddLogging()
            .AddSingleton<IDeviceManagerProvider, DefaultDeviceManagerProvider>()
            .AddSingleton<IExternalSerialPortChangedNotifier, NoPortChanges>()
            .BuildServiceProvider();
    }

    [Fact]
    public async Task AdapterIsFoundTunedToTheBusSpeedAndCarriesAMessageBothWays()
    {
        using var adapter = new Adapter(answersReady: true);
        using var services = Services(adapter);
        using var device = await FindCanDevice(services);

        Assert.True(await device.ConnectAsync(CancellationToken.None));
        // Filter, then per speed from the fastest: detection, state, set speed; 500 kbit/s holds.
        Assert.Equal(new[] { "FL0FC00FD00FBE0FA00", "S?", "", "N0", "S?", "", "N1", "S?", "", "N2" }, adapter.Commands);

        var stream = new CollectingDataStream();
        device.RegisterDataStream(stream);
        // Sixteen bytes do not fit in one frame, so the program sends a first frame with the
        // length, waits for flow control, then sends consecutive frames 0x20, 0x21 and 0x22.
        byte[] request = [0x03, 0x01, 0x31, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13];
        // Runs apart because the push waits for flow control, which the test sends only after
        // reading the first frame.
        var push = Task.Run(() => device.PushToUARTAsync(new DeviceData(request), false, TimeSpan.FromSeconds(2), CancellationToken.None).AsTask());

        Assert.Equal(new byte[] { 0xFF, 0x10, 16, 0x03, 0x01, 0x31, 0x00, 0x02 }, adapter.Next(0x7E0));
        // The 0x30 flow-control frame releases the remaining frames.
        adapter.Send(0x7E8, 0xFF, 0x30, 0xFF, 0x00, 0xFF, 0xFF, 0xFF, 0xFF);
        Assert.Equal(new byte[] { 0xFF, 0x20, 1, 2, 3, 4, 5, 6 }, adapter.Next(0x7E0));
        Assert.Equal(new byte[] { 0xFF, 0x21, 7, 8, 9, 10, 11, 12 }, adapter.Next(0x7E0));
        Assert.Equal(new byte[] { 0xFF, 0x22, 13 }, adapter.Next(0x7E0));

        byte[] reply = [0x01, 0x03, 0xB1, 21, 22, 23, 24, 25, 26, 27, 28];
        // The program answers this first frame with flow control on 0x7E8.
        adapter.Send(0x7E0, 0xFF, 0x10, (byte)reply.Length, 0x01, 0x03, 0xB1, 0x00, 0x02);
        // Only the first four bytes are checked.
        Assert.Equal(new byte[] { 0xFF, 0x30, 0xFF, 0x00 }, adapter.Next(0x7E8)[..4]);
        adapter.Send(0x7E0, 0xFF, 0x20, 21, 22, 23, 24, 25, 26);
        adapter.Send(0x7E0, 0xFF, 0x21, 27, 28);

        Assert.True(await push);
        // The reply reaches the data stream reassembled, all 11 bytes of it.
        Assert.Equal(reply, stream.Take(reply.Length, TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public async Task ConnectFailsInTimeWhenTheAdapterNeverAnswersReady()
    {
        using var adapter = new Adapter(answersReady: false);
        using var services = Services(adapter);
        using var device = await FindCanDevice(services);

        using var limit = new CancellationTokenSource(TimeSpan.FromSeconds(1));
        var clock = Stopwatch.StartNew();
        Assert.False(await device.ConnectAsync(limit.Token));
        // Allows 2 s beyond the 1 s limit for teardown.
        Assert.InRange(clock.Elapsed, TimeSpan.Zero, TimeSpan.FromSeconds(3));

        // The failed connect leaves the device closed, so a retry discovers again and fails too.
        Assert.False(device.IsConnected);
        using var retryLimit = new CancellationTokenSource(TimeSpan.FromSeconds(1));
        Assert.False(await device.ConnectAsync(retryLimit.Token));
        Assert.False(device.IsConnected);
    }

    /// <summary>
    /// The CAN programmer adapter of the README's protocol on a test-owned pseudo-terminal: it
    /// refuses bus speeds above 500 kbit/s, sees no traffic to detect a speed from, and hands the
    /// IWM frames the program sends to the test.
    /// </summary>
    private sealed class Adapter : IDisposable
    {
        private readonly PseudoTerminal pty = new();
        private readonly bool answersReady;
        private readonly Thread thread;
        private readonly BlockingCollection<(uint Id, byte[] Data)> frames = new();
        private volatile bool stopped;
        /// <summary>
        /// Stays '?' until an N command is accepted. Until then the "" query answers "$" and frames
        /// are refused.
        /// </summary>
        private char speed = '?';

        public List<string> Commands { get; } = new();
        public string SettingEntry => pty.SettingEntry(StmVid, StmPid, "CanProg USB-CAN");

        public Adapter(bool answersReady)
        {
            this.answersReady = answersReady;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public byte[] Next(uint id)
        {
            Assert.True(frames.TryTake(out var frame, TimeSpan.FromSeconds(5)));
            Assert.Equal(id, frame.Id);
            return frame.Data;
        }

        public void Send(uint id, params byte[] data)
        {
            // A 28-byte frame: the id little-endian at 0, the data length at 16, and up to eight
            // data bytes from 20.
            var frame = new byte[28];
            BinaryPrimitives.WriteUInt32LittleEndian(frame, id);
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(16), data.Length);
            data.CopyTo(frame.AsSpan(20));
            pty.Write(frame);
        }

        private void Run()
        {
            while (!stopped)
            {
                byte first;
                // The short timeout lets the loop see the stopped flag.
                try { first = pty.Read(1, TimeSpan.FromMilliseconds(100))[0]; }
                catch (TimeoutException) { continue; }
                // '$' starts an ASCII command ending in '\n'. Any other byte starts a 28-byte
                // frame.
                if (first == '$')
                {
                    var command = new StringBuilder();
                    for (char c; (c = (char)pty.Read(1, TimeSpan.FromSeconds(1))[0]) != '\n';) command.Append(c);
                    Answer(command.ToString());
                    continue;
                }
                var frame = pty.Read(27, TimeSpan.FromSeconds(1)).Prepend(first).ToArray();
                if (speed == '?') { Reply("ERR SEND"); continue; }
                // Without READY the program's connect never completes, which the second test
                // relies on.
                if (answersReady) Reply("READY");
                var id = BinaryPrimitives.ReadUInt32LittleEndian(frame);
                // Frames to 0x7DF are dropped, so Next sees only the addressed frames.
                if (id != 0x7DF) frames.Add((id, frame.AsSpan(20, frame[16]).ToArray()));
            }
        }

        private void Answer(string command)
        {
            Commands.Add(command);
            switch (command)
            {
                case "": Reply(speed == '?' ? "$" : $"SPEED N{speed}"); break;
                case "S?": Reply("$"); break;
                // N0 and N1 are refused, so the program steps down until N2 is accepted.
                case ['N', < '2']: Reply("ERR SPEED"); break;
                case ['N', var code]: speed = code; Reply($"SPEED N{code}"); break;
                case ['F', .. var filter]: Reply("FILTER " + filter); break;
                default: Reply("ERR CMD"); break;
            }
        }

        private void Reply(string line) => pty.Write(Encoding.ASCII.GetBytes(line + "\r\n"));

        public void Dispose()
        {
            // The thread stops before the terminal is disposed, so Run never reads a disposed
            // terminal.
            stopped = true;
            thread.Join();
            pty.Dispose();
        }
    }

    private sealed class NoPortChanges : IExternalSerialPortChangedNotifier
    {
        /// <summary>
        /// The empty accessors drop every handler, so the event is never raised.
        /// </summary>
        public event DORNEVAN.Common.Async.SyncEventHandler<IExternalSerialPortChangedNotifier> NotifyStatusChanged { add { } remove { } }
    }

    private sealed class CollectingDataStream : IDataStream
    {
        private readonly BlockingCollection<byte> bytes = new();

        public void ReceiveData(ReadOnlySpan<byte> bytesRead)
        {
            foreach (var b in bytesRead) bytes.Add(b);
        }

        /// <summary>
        /// The timeout applies to each byte, so the whole call can wait up to count times timeout.
        /// A missing byte throws TimeoutException.
        /// </summary>
        public byte[] Take(int count, TimeSpan timeout) =>
            Enumerable.Range(0, count).Select(_ => bytes.TryTake(out var b, timeout) ? b : throw new TimeoutException()).ToArray();
    }
}
