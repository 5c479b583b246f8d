/*
 * Classifies the adapter's raw replies and publishes what they carry as typed events. Subscribers
 * such as the speed discoverer receive the six events, which the private Trigger methods raise.
 * The static predicates sort a reply by its leading bytes, and ParseDirectStatus reads a mode
 * letter. Every predicate returns false for an empty span and matches only a prefix, so longer
 * replies that start with the same bytes also match.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Internal;
using Microsoft.Extensions.Logging;
using System;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal class EventsParser
{
    private readonly ILogger logger;

    public event SyncEventHandler<EventsParser>? SpeedSelectorReceived;
    public event SyncEventHandler<EventsParser, ErrorStatus>? ErrorStatusReceived;
    public event SyncEventHandler<EventsParser, DirectStatus, CanSpeed>? SpeedReceived;
    public event SyncEventHandler<EventsParser, FilterDescription>? FilterReceived;
    /// <summary>
    /// The speed discoverer subscribes here to learn that the device reported ready.
    /// </summary>
    public event SyncEventHandler<EventsParser>? ReadyStatusReceived;
    public event SyncEventHandler<EventsParser, StmCanFrame>? MessageReceived;

    public EventsParser(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Each Trigger method does nothing when no handler is attached, because of the
    /// null-conditional invoke.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerSpeedSelectorReceived()
    {
        SpeedSelectorReceived?.Invoke(this);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerErrorStatusReceived(ErrorStatus status)
    {
        ErrorStatusReceived?.Invoke(this, status);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerSpeedReceived(DirectStatus status, CanSpeed speed)
    {
        SpeedReceived?.Invoke(this, status, speed);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerReadyReceived()
    {
        ReadyStatusReceived?.Invoke(this);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void TriggerFilterReceived(CanIdType canId, FilterType filterType, uint id, uint mask)
    {
        // Bundles the four parsed parts into one FilterDescription, so handlers receive a single
        // value.
        FilterReceived?.Invoke(this, new FilterDescription(canId, filterType, id, mask));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsSpeedSelector(ReadOnlySpan<byte> bytes)
    {
        // Only the first byte is checked, so any reply beginning with '$' qualifies.
        return !bytes.IsEmpty
            && bytes[0] == (byte)'$';
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsFilterSelector(ReadOnlySpan<byte> bytes)
    {
        // This is also true for every FILTER reply, because only the leading 'F' is checked. Test
        // IsFilter first when the two kinds must be told apart.
        return !bytes.IsEmpty
            && bytes[0] == (byte)'F';
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsReady(ReadOnlySpan<byte> bytes)
    {
        // A prefix match: for example, READY1 also returns true.
        return !bytes.IsEmpty
            && bytes.StartsWith("READY"u8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsErrorStatus(ReadOnlySpan<byte> bytes)
    {
        return !bytes.IsEmpty
            && bytes.StartsWith("ERR"u8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsMode(ReadOnlySpan<byte> bytes)
    {
        return !bytes.IsEmpty
            && bytes.StartsWith("MODE"u8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsSend(ReadOnlySpan<byte> bytes)
    {
        // SEND and SPEED share only their first byte, so a reply never satisfies both.
        return !bytes.IsEmpty
            && bytes.StartsWith("SEND"u8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsIncomingBuffer(ReadOnlySpan<byte> bytes)
    {
        // Differs from IsOutgoingBuffer only in the fifth byte, R versus T.
        return !bytes.IsEmpty
            && bytes.StartsWith("BUF_RX"u8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsOutgoingBuffer(ReadOnlySpan<byte> bytes)
    {
        return !bytes.IsEmpty
            && bytes.StartsWith("BUF_TX"u8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsSpeed(ReadOnlySpan<byte> bytes)
    {
        return !bytes.IsEmpty
            && bytes.StartsWith("SPEED"u8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsFilter(ReadOnlySpan<byte> bytes)
    {
        return !bytes.IsEmpty
            && bytes.StartsWith("FILTER"u8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static bool IsCommand(ReadOnlySpan<byte> bytes)
    {
        return !bytes.IsEmpty
               && bytes.StartsWith("CMD"u8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static DirectStatus ParseDirectStatus(ReadOnlySpan<byte> bytes)
    {
        // Reads only the first byte, using the same letters as DirectStatusConverter.FromChar.
        // Empty or unmatched input yields Unknown.
        if (bytes.IsEmpty)
        {
            return DirectStatus.Unknown;
        }

        return bytes[0] switch
        {
            (byte)'N' => DirectStatus.Normal,
            (byte)'S' => DirectStatus.Silent,
            _ => DirectStatus.Unknown
        };
    }
}
