/*
 * Streams a byte range of a firmware stream to the secure DFU packet characteristic in chunks of
 * at most 20 bytes, using write commands that do not wait for a reply. Each chunk that is written
 * without error is also fed to the shared DFUCRC32 instance. Progress is reported as the stream
 * position over the full stream length. Invoke seeks to the range start, then loops
 * read-then-write until the range end or the end of the stream, and returns the count of bytes
 * written. A rented pool buffer holds each chunk and is returned on every exit path.
 */
using System.Buffers;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using Gress;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU.Commands;

/// <summary>
/// OffsetEnd is exclusive; any negative value means read to the end of the stream.
/// </summary>
internal readonly record struct TransferDataInputs(int OffsetStart, int OffsetEnd);

internal sealed class TransferDataCommand
{
    private readonly BluegigaLowLevelDevice device;
    private readonly CharacteristicsCache cache;
    private readonly DFUCRC32 CRC32;
    private readonly Stream file;

    public TransferDataCommand(BluegigaLowLevelDevice device, CharacteristicsCache cache, DFUCRC32 CRC32,
        Stream file)
    {
        this.device = device;
        this.cache = cache;
        this.CRC32 = CRC32;
        this.file = file;
    }

    public async ValueTask<Result<int>> Invoke(TransferDataInputs inputs, IProgress<Percentage> progress,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        if (progress is null)
        {
            return new ArgumentNullException(nameof(progress));
        }

        int bytesWritten = 0;

        byte[]? rentedArray = null;

        int overallBytes = (int) file.Length;

        ArrayPool<byte> pool = ArrayPool<byte>.Shared;

        // Upper limit on each packet; the pooled buffer may be larger, but only its first mtu
        // bytes are ever filled.
        int mtu = 20;

        OptionalValue<CharacteristicHandle> securedCharacteristicHandle =
            cache.Select(CharacteristicType.SecureDfuPacket);

        if (!securedCharacteristicHandle.HasValue)
        {
            return new NotSupportedException(
                "Unable to find secure DFU packet receiver; characteristic is not supported by device");
        }

        CharacteristicHandle characteristic = securedCharacteristicHandle.Value;

        if (!characteristic.IsValid)
        {
            return new NotSupportedException(
                "Unable to find secure DFU packet receiver; characteristic is in invalid state (parsing problem)");
        }

        try
        {
            rentedArray = pool.Rent(mtu);

            {
                Result<long> reseted = Result.Try(()
                    => file.Seek(inputs.OffsetStart, SeekOrigin.Begin)
                );

                if (!reseted)
                {
                    return new InvalidOperationException(
                        "Unable to jump into starting point for data transfering", reseted.Exception);
                }
            }

            int packetsSent = 0;
            int offset = inputs.OffsetStart;

            while (true)
            {
                int canRead = mtu;

                // With a bounded range, each read is clipped to the bytes left. For example,
                // OffsetStart 0 and OffsetEnd 50 give chunks of 20, 20 and 10, then tillElem
                // reaches 0 and the loop stops.
                if (inputs.OffsetEnd > -1)
                {
                    int tillElem = inputs.OffsetEnd - offset;
                    if (tillElem <= 0)
                    {
                        break;
                    }

                    canRead = Math.Min(canRead, tillElem);
                }

                Result<int> chunkBytesRead =
                    await file.ReadAsync(rentedArray.AsMemory(0, canRead), cancellationToken)
                        .ToResult()
                        .ConfigureAwait(false);

                if (!chunkBytesRead)
                {
                    return new InvalidOperationException(
                        "Failed to read part of firmware from file stream", chunkBytesRead.Exception);
                }

                int chunkBytes = chunkBytesRead.Value;

                // A zero-byte read marks the end of the stream, which is the only way an unbounded
                // transfer ends without an error.
                if (chunkBytes <= 0)
                {
                    break;
                }

                offset += chunkBytes;


                // chunkBytes never exceeds canRead, which is at most mtu, so pending is exactly
                // the bytes just read.
                ReadOnlyMemory<byte> pending = (chunkBytes < mtu)
                    ? rentedArray.AsMemory(0, chunkBytes)
                    : rentedArray.AsMemory(0, mtu);

                await Task.Delay(1);

                Result sent = await device.WriteToAttributeAsync(pending, characteristic.Handle,
                    TimeSpan.FromSeconds(3), useWriteCommand: true, cancellationToken).ConfigureAwait(false);

                if (!sent)
                {
                    return new InvalidOperationException("Failed to write part of firmware", sent.Exception);
                }

                packetsSent++;

                bytesWritten += pending.Length;
                // The CRC is updated only after a successful write and in send order, so it covers
                // exactly the bytes counted in bytesWritten.
                CRC32.Update(pending.Span);

                // Progress uses the absolute stream position, not the range: offset 40 in a
                // 200-byte stream reports 20%.
                progress.Report(Percentage.FromFraction((double)offset / overallBytes));
            }
        }
        finally
        {
            if (rentedArray is not null)
            {
                pool.Return(rentedArray);
            }
        }

        return bytesWritten;
    }
}
