/*
 * Sends a firmware image to a device in secure DFU as a series of data objects, resuming from what
 * the device already holds and repeating an object whose CRC does not match. Invoke connects if
 * needed and selects the data object to learn the maximum object size and the device's offset and
 * CRC, then calls SetPRNCommand with 0. Each outer pass transfers bytes up to the next object
 * boundary through TransferDataCommand, which is given the same DFUCRC32 and stream. It then reads
 * the device checksum and either executes the object and creates the next one, or rewinds to the
 * object's start.
 */
using System.Buffers;
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Threading;
using DORNEVAN.Transport.RF.Bluegiga.DFU.Commands;
using Gress;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU;

internal sealed class DfuFirmwarePacketExecutor(BluegigaLowLevelDevice device, CharacteristicsCache cache)
{
    public async ValueTask<Result> Invoke(Stream stream, IProgress<Percentage> progress,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);
        var pool = ArrayPool<byte>.Shared;
        var firmwareSize = (int)stream.Length;

        var crc32 = new DFUCRC32();
        var selectCommand = new SelectCommand(device, cache);
        var setPRNCommand = new SetPRNCommand(device, cache);
        var createCommand = new CreateCommand(device, cache);
        var transferCommand = new TransferDataCommand(device, cache, crc32, stream);
        var checkCommand = new ReadChecksumCommand(device, cache);
        var executeCommand = new ExecuteCommand(device, cache);

        if (!device.IsConnected)
        {
            var connectResult = await device.ConnectAsync(cancellationToken).ConfigureAwait(false);
            if (!connectResult)
                return connectResult.Exception!;
        }

        var selectResult = await selectCommand.Invoke(SelectCommandType.DataObject, cancellationToken)
            .ConfigureAwait(false);
        if (!selectResult)
            return new InvalidOperationException("Failed to select data object for block size");

        var info = selectResult.Value;
        var objectSize = info.MaxSize;
        var prnSet = await setPRNCommand.Invoke(0, cancellationToken).ConfigureAwait(false);
        if (!prnSet)
            return new InvalidOperationException("Failed to set PRN for device", prnSet.Exception);
        // info.Offset is where the device stands; for example, a 10000-byte image with 4096 bytes
        // on the device gives remainingSize 5904 and a first object of min(5904, objectSize).
        var remainingSize = firmwareSize - info.Offset;
        var size = Math.Min(remainingSize, objectSize);
        // With the whole image already on the device, its CRC is compared with that of the file.
        if (remainingSize == 0)
        {
            stream.Seek(0, SeekOrigin.Begin);
            var image = new byte[firmwareSize];
            await stream.ReadExactlyAsync(image, cancellationToken).ConfigureAwait(false);
            crc32.Update(image);
        }
        // A new object is created only when bytes remain; with the full image already present,
        // control goes straight to the checksum comparison.
        if (size > 0)
        {
            var result = await createCommand.Invoke(CreateCommandType.DataObject, size, cancellationToken)
                .ConfigureAwait(false);
            if (!result)
                return new InvalidOperationException("Failed to create data object command for block size",
                    result.Exception);
        }

        // Together these count consecutive CRC failures for the object starting at the same
        // offset; the third such failure ends the transfer.
        int LastOffsetFailed = 0;

        int LastOffsetFailCount = 0;

        while (true)
        {
            // endOffset caps each transfer at the current object's boundary or the image end; see
            // GetEndOffset.
            var endOffset = GetEndOffset(info.Offset, objectSize, firmwareSize);
            var objectOffset = info.Offset;
            var startoffset = objectOffset;
            // Keeps sending until the offset lands on an object boundary or the end of the image;
            // on entry startoffset equals objectOffset, so at least one transfer runs unless the whole
            // image is already on the device.
            while (objectOffset < firmwareSize && (startoffset >= objectOffset || (objectOffset % objectSize != 0 && objectOffset != firmwareSize)))
            {
                var inputs = new TransferDataInputs(objectOffset, endOffset);
                var result = await transferCommand.Invoke(inputs, progress, cancellationToken).ConfigureAwait(false);
                if (!result)
                    return new InvalidOperationException("Failed to transfer firmware to device", result.Exception);
                var bytesSent = result.Value;
                objectOffset += bytesSent;
            }

            // When nothing was sent in this pass, no checksum is read and the values from select
            // are kept.
            if (info.Offset != objectOffset)
            {
                var result = await checkCommand.Invoke(cancellationToken).ConfigureAwait(false);
                if (!result)
                    return new InvalidOperationException("Failed to force CRC calculation");
                var checkRes = result.Value;
                info = new SelectCommandResult(info.MaxSize, checkRes.Offset, checkRes.CRC32);
            }

            // crc32 is the instance handed to transferCommand; equality with the device CRC
            // decides whether the object is kept or resent.
            if ((int)crc32.Value == info.CRC32)
            {
                // A failed execute aborts the transfer.
                var executeResult = await executeCommand.Invoke(cancellationToken).ConfigureAwait(false);
                if (!executeResult)
                    return new InvalidOperationException("Failed to execute data object", executeResult.Exception);
                // This is the only break, reached once an executed object brings the device offset
                // to the image end.
                if (firmwareSize == info.Offset)
                    break;
                var requestedObjectSize = objectSize;
                // The last object is shrunk to fit; for example, offset 8192, object size 4096 and
                // image 10000 request 1808 bytes.
                if (info.Offset + objectSize > firmwareSize)
                    requestedObjectSize = firmwareSize - info.Offset;
                var result = await createCommand.Invoke(CreateCommandType.DataObject, requestedObjectSize, cancellationToken)
                    .ConfigureAwait(false);
                if (!result)
                    return new InvalidOperationException(
                        "Failed to allocate more space in device to send part of firmware", result.Exception);
                continue;
            }

            // startoffset is reused here as the size of the object to recreate: a full objectSize,
            // or the tail length when the object is the last one.
            startoffset = objectSize;
            // Rounds the device offset down to its object's start; for example, offset 5000 with
            // object size 4096 gives 4096.
            var quotient = info.Offset / objectSize;
            var currentStartOffset = quotient * objectSize;
            if (currentStartOffset + objectSize > firmwareSize)
                startoffset = firmwareSize - currentStartOffset;
            info = new SelectCommandResult(info.MaxSize, currentStartOffset, info.CRC32);
            // Rewinding and rehashing the bytes before the object start makes crc32 again cover
            // exactly the data preceding the object being resent.
            var seekResult = Result.Try(() => stream.Seek(0, SeekOrigin.Begin));
            if (!seekResult)
                return new InvalidOperationException("Failed to seek to begin of firmware stream", seekResult.Exception);

            byte[]? crcBuffer = null;
            try
            {
                // Rent may return a larger array, so only the first currentStartOffset bytes are
                // sliced; at offset 0 the read is skipped and the CRC stays reset.
                crcBuffer = pool.Rent(currentStartOffset);
                crc32.Reset();
                var crcStartSlice = crcBuffer.AsMemory(0, currentStartOffset);
                if (currentStartOffset > 0)
                {
                    var readResult = await stream.ReadAsync(crcStartSlice, CancellationToken.None).ToResult()
                        .ConfigureAwait(false);
                    if (!readResult)
                        return new InvalidOperationException("Failed to read CRC from filrware",
                            readResult.Exception);
                    _ = readResult.Value;
                    crc32.Update(crcStartSlice.Span);
                }

                if (LastOffsetFailed != currentStartOffset)
                {
                    LastOffsetFailed = currentStartOffset;
                    LastOffsetFailCount = 0;
                }

                LastOffsetFailCount++;
                // The count restarts whenever the failing object start changes, so three failures
                // must occur at the same offset.
                if (LastOffsetFailCount == 3)
                    return new Exception("Too much retries for one object (firmware)");

                var createResult = await createCommand
                    .Invoke(CreateCommandType.DataObject, startoffset, cancellationToken).ConfigureAwait(false);
                if (!createResult)
                    return new InvalidOperationException(
                        "Failed to allocate memory object in device (from start position)", createResult.Exception);
            }
            finally
            {
                // The rented buffer goes back to the pool on every exit from the try, including
                // the early returns.
                if (crcBuffer is not null)
                    pool.Return(crcBuffer);
            }
        }

        return Result.Ok();
    }

    /// <summary>
    /// Returns the end of the object containing offset, clamped to the image size; for example,
    /// with object size 4096 and image 10000, offset 5000 gives 8192 and offset 9000 gives 10000.
    /// objectSize must be nonzero.
    /// </summary>
    internal static int GetEndOffset(int offset, int objectSize, long firmwareSize)
    {
        var quotient = offset / objectSize;
        var productStart = objectSize * quotient;
        var desiredEndOffset = productStart + objectSize;
        if (desiredEndOffset < firmwareSize)
            return desiredEndOffset;
        return (int)firmwareSize;
    }
}
