using System.Buffers.Binary;
using System.Globalization;
using DORNEVAN.Common;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

/// <summary>
/// Reads the adapter's byte stream (registered on the port) into the events: an item starting with
/// '$', 'A'-'Z', CR or LF is a text line up to LF; any other byte starts a 28-byte CAN frame.
/// </summary>
internal partial class EventsParser : IDataStream
{
    /// <summary>
    /// Keeps bytes that do not yet form a whole line or frame until the next call. It also serves
    /// as the lock object.
    /// </summary>
    private readonly List<byte> pending = new();

    public void ReceiveData(ReadOnlySpan<byte> bytesRead)
    {
        lock (pending)
        {
            // Events are raised on the calling thread while this lock is held.
            pending.AddRange(bytesRead);
            var consumed = 0;
            while (consumed < pending.Count)
            {
                var rest = System.Runtime.InteropServices.CollectionsMarshal.AsSpan(pending)[consumed..];
                // Only the first byte decides the item kind. For a frame, that byte is the low
                // byte of Id.
                if (rest[0] is (byte)'$' or (byte)'\r' or (byte)'\n' or >= (byte)'A' and <= (byte)'Z')
                {
                    var end = rest.IndexOf((byte)'\n');
                    // The line is incomplete, so the bytes are kept for the next call.
                    if (end < 0) break;
                    // A trailing CR is dropped. A bare CR LF or LF gives an empty line, which
                    // ParseLine ignores.
                    ParseLine(rest[..end].TrimEnd((byte)'\r'));
                    consumed += end + 1;
                }
                else
                {
                    // A partial frame waits for more bytes.
                    if (rest.Length < StmCanFrame.Size) break;
                    // The fields sit at offsets 0, 4, 8, 12 and 16, and the data at 20. That gives
                    // 5 × 4 + 8 = 28 bytes.
                    var frame = new StmCanFrame
                    {
                        Id = BinaryPrimitives.ReadUInt32LittleEndian(rest),
                        ExtendedId = BinaryPrimitives.ReadUInt32LittleEndian(rest[4..]),
                        IdentityType = BinaryPrimitives.ReadUInt32LittleEndian(rest[8..]),
                        FrameType = BinaryPrimitives.ReadUInt32LittleEndian(rest[12..]),
                        Length = BinaryPrimitives.ReadUInt32LittleEndian(rest[16..]),
                        Buffer = BinaryPrimitives.ReadUInt64LittleEndian(rest[20..]),
                    };
                    consumed += StmCanFrame.Size;
                    MessageReceived?.Invoke(this, frame);
                }
            }
            // Processed bytes are removed once, after the loop, so the indexes stay valid while
            // parsing.
            pending.RemoveRange(0, consumed);
        }
    }

    /// <summary>
    /// READY; SPEED &lt;mode&gt;&lt;code&gt;; FILTER &lt;type&gt;&lt;kind&gt;&lt;id:8 hex&gt;&lt;mask:8 hex&gt;;
    /// ERR &lt;MODE|SEND|BUF_RX|BUF_TX|SPEED|FILTER|CMD&gt;; a line starting with '$'.
    /// </summary>
    private void ParseLine(ReadOnlySpan<byte> line)
    {
        if (IsReadyStatus(line))
        {
            TriggerReadyReceived();
        }
        else if (IsSpeedChanged(line))
        {
            // For example, "SPEED N3" gives field "N3", which yields Normal and (CanSpeed)3. A
            // missing or non-digit code gives Unknown.
            var field = line["SPEED"u8.Length..].TrimStart((byte)' ');
            var code = field.Length > 1 ? field[1] : (byte)'?';
            TriggerSpeedReceived(AsDirectStatus(field), code is >= (byte)'0' and <= (byte)'9' ? (CanSpeed)(code - '0') : CanSpeed.Unknown);
        }
        else if (IsFilterChanged(line))
        {
            var field = line["FILTER"u8.Length..].TrimStart((byte)' ');
            // The field needs 18 bytes: type, id kind, 8 hex digits of id and 8 of mask. A shorter
            // or non-hex line raises no event.
            if (field.Length < 18
                || !uint.TryParse(field.Slice(2, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var id)
                || !uint.TryParse(field.Slice(10, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var mask))
                return;
            // Only '1' selects an extended id. Any other byte means standard.
            TriggerFilterReceived(field[1] == (byte)'1' ? CanIdType.ExtendedId : CanIdType.StandardId,
                FilterTypeConverter.FromChar((char)field[0]), id, mask);
        }
        else if (IsErrorReset(line))
        {
            // The kind after ERR reuses the line prefix checks. A kind that matches none of them
            // gives Unkown.
            var kind = line["ERR"u8.Length..].TrimStart((byte)' ');
            TriggerErrorStatusReceived(
                IsModeStatus(kind) ? ErrorStatus.Mode
                : IsMessageSend(kind) ? ErrorStatus.Send
                : IsMessageReceive(kind) ? ErrorStatus.BufferRx
                : IsMessageTransmit(kind) ? ErrorStatus.BufferTx
                : IsSpeedChanged(kind) ? ErrorStatus.Speed
                : IsFilterChanged(kind) ? ErrorStatus.Filter
                : IsCmdAcknowledged(kind) ? ErrorStatus.Cmd
                : ErrorStatus.Unkown);
        }
        else if (IsSpeedSelector(line))
        {
            TriggerSpeedSelectorReceived();
        }
    }
}
