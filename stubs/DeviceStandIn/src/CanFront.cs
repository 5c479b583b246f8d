// Stand-in for the CAN programmer adapter (a USB-CAN adapter on an STM virtual COM port, VID 0483 PID 5740,
// its description naming CanProg) with the car-security device on its bus: a pseudo-terminal whose far end
// the program opens as its serial port. The adapter answers its text commands and carries 28-byte CAN frames
// (README, "CAN programmer adapter protocol"); on the bus the simulated device takes and gives its UIMP
// messages unstuffed in IWM frames: head and data frames on 0x7E0, flow control on 0x7E8.
using System.Buffers.Binary;
using System.Globalization;
using System.Text;
using DORNEVAN.Driver.ComPort;
using StandIns.Serial;

namespace StandIns.Device;

public sealed class CanFront : IDisposable
{
    public const ushort Vid = 0x0483, Pid = 0x5740;
    private const int FrameSize = 28;
    private const uint MessageId = 0x7E0, FlowId = 0x7E8;
    private const byte Preamble = 0xFF, HeadKind = 1, DataKind = 2, FlowKind = 3, Interrupt = 2;
    private const int HeaderLength = 3, BytesPerFrame = 6;
    /// <summary>How many data frames the device takes before it sends the next flow control.</summary>
    private const byte BlockSize = 8;

    /// <summary>The adapter's speeds in kbit/s, by their codes '0'…'9'.</summary>
    private static readonly double[] Speeds = [1000, 800, 500, 250, 125, 100, 83.3, 62.5, 50, 33.3];

    private readonly PseudoTerminal pty = new();
    private readonly Thread reader;
    private readonly string description;
    private volatile bool disposed;

    // The adapter: its mode (N normal, S silent), its speed code (-1: none) and the filter its received frames pass.
    private char mode = 'N';
    private int speed = -1;
    private Func<uint, bool> passes = _ => true;

    // The device's side of the bus: the message it receives and the replies it sends.
    private List<byte>? request;
    private int requestLength, framesLeft, framesInBlock;
    private readonly Queue<byte[]> replies = new();
    private byte[]? reply;
    private int replyFrame;

    public SimulatedDevice Device { get; }

    /// <summary>The bus's speed in kbit/s: a frame is acknowledged only when the adapter runs at it.</summary>
    public double BusSpeed { get; set; } = 500;

    /// <summary>The speed the adapter is set to, in kbit/s; null when none is set.</summary>
    public double? AdapterSpeed => speed < 0 ? null : Speeds[speed];

    public CanFront(SimulatedDevice device, string description = "CanProg USB-CAN")
    {
        Device = device;
        this.description = description;
        reader = new Thread(ReadLoop) { IsBackground = true, Name = "device can " + pty.PortName };
        reader.Start();
    }

    public string PortName => pty.PortName;

    /// <summary>This port's entry in the serial port setting (<see cref="PortsEnumerator.SerialPortsVariable"/>).</summary>
    public string SettingEntry => pty.SettingEntry(Vid, Pid, description);

    private void ReadLoop()
    {
        while (!disposed)
        {
            try
            {
                var first = pty.Read(1, TimeSpan.FromMilliseconds(200))[0];
                if (first == '$') Command(ReadLine());
                else Transmit([first, .. pty.Read(FrameSize - 1, TimeSpan.FromSeconds(1))]);
            }
            catch (TimeoutException)
            {
                // Nothing came, or a command or frame was cut off: it is dropped.
            }
        }
    }

    private string ReadLine()
    {
        var line = new StringBuilder();
        for (char c; (c = (char)pty.Read(1, TimeSpan.FromSeconds(1))[0]) != '\n';) line.Append(c);
        return line.ToString().TrimEnd('\r');
    }

    /// <summary>A text command (without '$' and the line end).</summary>
    private void Command(string command)
    {
        switch (command)
        {
            case "":
                Reply(speed < 0 ? "$" : $"SPEED {mode}{speed}");
                break;
            case "S?":
                // Detection listens silently; the device speaks only when spoken to, so the bus stays silent.
                (mode, speed) = ('S', -1);
                Reply("$");
                break;
            case ['N' or 'S', >= '0' and <= '9']:
                (mode, speed) = (command[0], command[1] - '0');
                Reply("SPEED " + command);
                break;
            case ['N' or 'S', _]:
                Reply("ERR SPEED");
                break;
            case "F0":
                passes = _ => true;
                Reply("FILTER M0" + new string('0', 16));
                break;
            case ['F', 'M' or 'L', '0' or '1', .. var rest] when rest.Length == 16
                && uint.TryParse(rest[..8], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var id)
                && uint.TryParse(rest[8..], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var mask):
                passes = command[1] == 'L'
                    ? frameId => new[] { id >> 16, id & 0xFFFF, mask >> 16, mask & 0xFFFF }.Contains(frameId << 5)
                    : frameId => ((frameId << 21 ^ id) & mask) == 0;
                Reply("FILTER " + command[1..]);
                break;
            case ['F', ..]:
                Reply("ERR FILTER");
                break;
            default:
                Reply("ERR CMD");
                break;
        }
    }

    /// <summary>A frame the program gives the adapter to put on the bus.</summary>
    private void Transmit(ReadOnlySpan<byte> frame)
    {
        if (mode == 'S')
        {
            Reply("ERR MODE");
            return;
        }

        // Nobody acknowledges a frame sent at another speed than the bus's.
        if (speed < 0 || Speeds[speed] != BusSpeed)
        {
            Reply("ERR SEND");
            return;
        }

        Reply("READY");
        var length = Math.Min((int)BinaryPrimitives.ReadUInt32LittleEndian(frame[16..]), 8);
        OnBus(BinaryPrimitives.ReadUInt32LittleEndian(frame), frame.Slice(20, length));
    }

    /// <summary>The device's side: IWM frames from the program (the empty test frame on 0x7DF is ignored).</summary>
    private void OnBus(uint id, ReadOnlySpan<byte> data)
    {
        if (data.Length < 2 || data[0] != Preamble) return;
        switch (id, data[1] >> 4)
        {
            case (MessageId, HeadKind) when data.Length >= 6:
                // Head: FF | 1 LLL | src dst cmd | version; LLL counts the three header bytes.
                requestLength = (data[1] & 0x0F) << 8 | data[2];
                request = [.. data.Slice(3, HeaderLength)];
                (framesLeft, framesInBlock) = (Frames(requestLength), 0);
                Send(FlowId, [Preamble, FlowKind << 4, BlockSize, 0, 0xFF, 0xFF, 0xFF, 0xFF]);
                break;
            case (MessageId, DataKind) when request is not null:
                request.AddRange(data[2..][..Math.Min(data.Length - 2, requestLength - request.Count)]);
                if (--framesLeft == 0)
                {
                    foreach (var answer in Device.Answer(request.ToArray())) replies.Enqueue(answer);
                    request = null;
                    if (reply is null) NextReply();
                }
                else if (++framesInBlock == BlockSize)
                {
                    framesInBlock = 0;
                    Send(FlowId, [Preamble, FlowKind << 4, BlockSize, 0, 0xFF, 0xFF, 0xFF, 0xFF]);
                }

                break;
            case (FlowId, FlowKind) when reply is not null:
                // The program's flow control: the next block of data frames (at most its block size), or an interrupt.
                if ((data[1] & 0x0F) == Interrupt)
                {
                    NextReply();
                    break;
                }

                for (var sent = 0; sent < data[2] && replyFrame < Frames(reply.Length); sent++, replyFrame++)
                {
                    var part = reply.AsSpan(HeaderLength + replyFrame * BytesPerFrame);
                    Send(MessageId, [Preamble, (byte)(DataKind << 4 | replyFrame & 0x0F), .. part[..Math.Min(part.Length, BytesPerFrame)]]);
                }

                if (replyFrame == Frames(reply.Length)) NextReply();
                break;
        }
    }

    /// <summary>Starts the next reply with its head frame; its data frames follow the program's flow control.</summary>
    private void NextReply()
    {
        (reply, replyFrame) = (replies.TryDequeue(out var next) ? next : null, 0);
        if (reply is not null)
            Send(MessageId, [Preamble, (byte)(HeadKind << 4 | reply.Length >> 8), (byte)reply.Length, .. reply.AsSpan(0, HeaderLength), 0x00, 0x02]);
    }

    /// <summary>Data frames a message takes: six bytes each after its header, at least one.</summary>
    private static int Frames(int messageLength) => Math.Max(1, (messageLength - HeaderLength + BytesPerFrame - 1) / BytesPerFrame);

    /// <summary>A frame the device puts on the bus; the adapter hands it to the program if its filter passes it.</summary>
    private void Send(uint id, ReadOnlySpan<byte> data)
    {
        if (!passes(id)) return;
        var frame = new byte[FrameSize];
        BinaryPrimitives.WriteUInt32LittleEndian(frame, id);
        BinaryPrimitives.WriteUInt32LittleEndian(frame.AsSpan(16), (uint)data.Length);
        data.CopyTo(frame.AsSpan(20));
        pty.Write(frame);
    }

    private void Reply(string line) => pty.Write(Encoding.ASCII.GetBytes(line + "\r\n"));

    public void Dispose()
    {
        if (disposed) return;
        disposed = true;
        reader.Join();
        pty.Dispose();
    }
}
