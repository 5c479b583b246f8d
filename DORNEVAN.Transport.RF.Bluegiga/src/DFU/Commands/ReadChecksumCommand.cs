/*
 * Asks the device for the offset and CRC32 of the data it holds for the current DFU object, and
 * parses the answer. Invoke prepares the control point like the other commands. It then writes the
 * one-byte request in CCalculateCRC up to three times, pausing 100 ms after each failed try. The
 * first successful reply goes to DfuError.CheckDFUResponse, and ParseReadChecksum reads two
 * little-endian 32-bit integers starting at its fourth byte.
 */
using System;
using System.Buffers.Binary;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU.Commands;

/// <summary>
/// Both values are signed 32-bit integers, so callers cast their own CRC value to int before
/// comparing.
/// </summary>
internal readonly record struct ChecksumReadResult(int Offset, int CRC32);

internal sealed class ReadChecksumCommand(BluegigaLowLevelDevice device, CharacteristicsCache cache)
{
    private static readonly byte[] CCalculateCRC = [3];

    public async ValueTask<Result<ChecksumReadResult>> Invoke(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException("Read checksum command has been cancelled", cancellationToken);

        var characteristicResult = cache.Select(CharacteristicType.SecureDfuControlPoint);
        if (!characteristicResult.HasValue)
            return new NotSupportedException(
                "Unable to find secure DFU for read checksum command; characteristic is not supported by device");
        var characteristic = characteristicResult.Value;
        if (!characteristic.IsValid)
            return new NotSupportedException(
                "Unable to find secure DFU for read checksum command; characteristic is in invalid state (parsing problem)");
        if (!characteristic.IsNotifying)
        {
            var initialResult =
                await device.InitCharacteristicAsync(characteristic, CccValue.Notify, cancellationToken)
                    .ConfigureAwait(false);
            if (!initialResult)
                return new InvalidOperationException(
                    "Unable to switch DFU characteristic to intication for read checksum command",
                    initialResult.Exception);
        }

        global::Bluegiga.BLE.Events.ATTClient.AttributeValueEventArgs? response = null;
        // Tries 0 and 1 fall through to a delay on failure, while try 2 returns a TimeoutException
        // instead. At most three writes are made, and response is set whenever the loop exits
        // normally.
        for (var retry = 0; retry < 3; retry++)
        {
            var writeAttributeResult = await device.WriteToAttributeAndWaitAsync(CCalculateCRC, characteristic.Handle,
                TimeSpan.FromSeconds(5), cancellationToken).ConfigureAwait(false);
            // Cancellation is never retried; it ends the command at once.
            if (writeAttributeResult.ErrorIs<OperationCanceledException>())
                return new OperationCanceledException("Read checksum operation has been cancelled",
                    writeAttributeResult.Exception);

            if (retry == 2 && !writeAttributeResult)
                return new TimeoutException("Timeout while trying to read checksum",
                    writeAttributeResult.Exception);
            if (writeAttributeResult)
            {
                response = writeAttributeResult.Value;
                break;
            }

            // A cancelled token makes the delay fail, and ToResult lets that be returned as a
            // Result instead of thrown.
            var delayed = await Task.Delay(TimeSpan.FromMilliseconds(100), cancellationToken).ToResult()
                .ConfigureAwait(false);
            if (!delayed)
                return new OperationCanceledException(
                    "Read checksum operation has been cancelled (after unsuccessful retry)",
                    writeAttributeResult.Exception);
        }

        // The null-forgiving operator holds because the loop either breaks with a value or
        // returns.
        var checkResult = DfuError.CheckDFUResponse(response!);
        if (!checkResult)
            return new InvalidOperationException("Failed to successfully complete read checksum in secure DFU",
                checkResult.Exception);

        // The first three bytes of the reply are skipped; with an 11-byte reply, the span holds
        // exactly the 8 bytes ParseReadChecksum needs.
        return ParseReadChecksum(response!.value.AsSpan(3));
    }

    /// <summary>
    /// Bytes 0–3 give the offset and bytes 4–7 the CRC, both little-endian, and any further bytes
    /// are ignored; for example, a span starting 00 10 00 00 yields Offset 4096.
    /// </summary>
    internal static Result<ChecksumReadResult> ParseReadChecksum(ReadOnlySpan<byte> span)
    {
        const int minLength = 8;
        // Shorter spans fail here, so each TryRead below always has its four bytes.
        if (span.Length < minLength)
            return new InvalidOperationException(
                $"Insuffcient length for read checksum response; actual: [{span.Length}]; awaiting: [{minLength}]");
        if (!BinaryPrimitives.TryReadInt32LittleEndian(span.Slice(0, 4), out var offset))
            return new InvalidOperationException("Failed to read offset from read checksum command packet");
        if (!BinaryPrimitives.TryReadInt32LittleEndian(span.Slice(4, 4), out var crc32))
            return new InvalidOperationException("Failed to read offset from select command packet");
        return new ChecksumReadResult(offset, crc32);
    }
}
