using System.Runtime.CompilerServices;
using DORNEVAN.Common;
using DORNEVAN.Common.IO;
using DORNEVAN.Common.Async;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

/// <summary>
/// Classifies adapter reply lines by their leading bytes and raises the matching event. With no
/// subscriber, a trigger does nothing.
/// </summary>
internal partial class EventsParser
{
    private readonly ILogger logger;

    public event SyncEventHandler<EventsParser>? SpeedSelectorReceived;

    public event SyncEventHandler<EventsParser, ErrorStatus>? ErrorStatusReceived;

    public event SyncEventHandler<EventsParser, SpeedReceviedArgs>? SpeedReceived;

    public event SyncEventHandler<EventsParser, FilterDescription>? FilterReceived;

    public event SyncEventHandler<EventsParser>? ReadyStatusReceived;

    public event SyncEventHandler<EventsParser, StmCanFrame>? MessageReceived;

    public EventsParser(ILogger logger)
    {
        this.logger = logger;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerSpeedSelectorReceived() =>
        SpeedSelectorReceived?.Invoke(this);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerErrorStatusReceived(ErrorStatus status) =>
        ErrorStatusReceived?.Invoke(this, status);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerSpeedReceived(DirectStatus status, CanSpeed speed) =>
        SpeedReceived?.Invoke(this, new SpeedReceviedArgs(status, speed));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerReadyReceived() => ReadyStatusReceived?.Invoke(this);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerFilterReceived(
        CanIdType canId, FilterType filterType, uint id, uint mask
    )
        => FilterReceived?.Invoke(this, new FilterDescription(canId, filterType, id, mask));

    /// <summary>
    /// The empty check keeps bytes[0] from throwing on an empty line.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsSpeedSelector(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes[0] == (byte)'$';

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsErrorStatus(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("ERR"u8);

    /// <summary>
    /// Prefix match only, so bytes after READY are ignored.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsReadyStatus(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("READY"u8);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsErrorReset(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("ERR"u8);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsModeStatus(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("MODE"u8);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsMessageSend(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("SEND"u8);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsMessageReceive(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("BUF_RX"u8);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsMessageTransmit(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("BUF_TX"u8);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsSpeedChanged(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("SPEED"u8);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsFilterChanged(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("FILTER"u8);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsCmdAcknowledged(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty && bytes.StartsWith("CMD"u8);

    /// <summary>
    /// Reads only the first byte, so pass the slice at the status field: a whole SEND or SPEED line
    /// would read as Silent. The mapping matches DirectStatusConverter.FromChar.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static DirectStatus AsDirectStatus(ReadOnlySpan<byte> bytes)
        => !bytes.IsEmpty
            ? bytes[0] switch
            {
                (byte)'N' => DirectStatus.Normal,
                (byte)'S' => DirectStatus.Silent,
                _ => DirectStatus.Unknown,
            }
            : DirectStatus.Unknown;
}
