/*
 * Sends the init packet held in the stream to the device as a secure DFU command object, and
 * executes it once the device's CRC matches. Invoke connects if needed and selects the command
 * object. If the device already holds a prefix whose CRC matches the file, it resumes from there,
 * or executes at once when the whole packet is present. Otherwise it creates a fresh object,
 * transfers the packet and reads back the checksum. On a mismatch it rewinds the stream, resets
 * the CRC and starts over, for up to three attempts, then disconnects and fails.
 */
using System.Buffers;
using CommunityToolkit.HighPerformance.Buffers;
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Threading;
using DORNEVAN.Transport.RF.Bluegiga.DFU.Commands;
using Gress;

namespace DORNEVAN.Transport.RF.Bluegiga.DFU;

internal sealed class DfuInitPacketExecutor(BluegigaLowLevelDevice device, CharacteristicsCache cache)
{
    /// <summary>
    /// These fields are initialised from the primary constructor parameters of the same names, and
    /// the members below use them.
    /// </summary>
    private BluegigaLowLevelDevice device = device;
    private CharacteristicsCache cache = cache;

    public async ValueTask<Result> Invoke(Stream stream, IProgress<Percentage> progress,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);
        var imageSize = (int)stream.Length;

        var crc32 = new DFUCRC32();
        var selectCommand = new SelectCommand(device, cache);
        var setPRNCommand = new SetPRNCommand(device, cache);
        var createCommand = new CreateCommand(device, cache);
        var executeCommand = new ExecuteCommand(device, cache);
        var transferCommand = new TransferDataCommand(device, cache, crc32, stream);
        var checkCommand = new ReadChecksumCommand(device, cache);
        //initpacket 
        if (!device.IsConnected)
        {
            var isConnected =
                await device.ConnectAsync(cancellationToken).ConfigureAwait(false);
                
            if (!isConnected)
                return new InvalidOperationException("Failed to connect to device to send init packets");
        }

        var selectResult = await selectCommand.Invoke(SelectCommandType.CommmandObject, cancellationToken)
            .ConfigureAwait(false);
        if (!selectResult)
            return new InvalidOperationException("Failed to run select command for init packets", selectResult.Exception);

        var info = selectResult.Value;
        var resumeSendingInitPacket = false;
        // Only an offset that lies inside the image can be checked against the file contents.
        if (info.Offset > 0 && info.Offset <= imageSize)
        {
            // The pooled buffer may be larger than requested, so it is sliced to exactly
            // info.Offset bytes; using returns it to the pool when the block ends.
            using var buffer =
                MemoryOwner<byte>.Allocate(info.Offset, ArrayPool<byte>.Shared);
            var memory = buffer.Memory.Slice(0, info.Offset);
            stream.Seek(0, SeekOrigin.Begin);
            var readStreamResult = await stream.ReadAsync(memory, cancellationToken).ToResult().ConfigureAwait(false);
            if (!readStreamResult)
                return new InvalidOperationException("Failed to read initial packet from file",
                    readStreamResult.Exception);

            // crc32 now covers the file prefix the device reports; for example, with a 140-byte
            // packet and 64 bytes reported, the CRC of bytes 0–63 is compared with info.CRC32.
            crc32.Update(memory.Span);
            if ((int)crc32.Value == info.CRC32)// partial init packet delivery
            {
                if (info.Offset == imageSize)
                {
                    var validateResult = await executeCommand.Invoke(cancellationToken).ConfigureAwait(false);
                    if (!validateResult)
                        return new InvalidOperationException("Failed to send init packet and vaidate",
                            validateResult.Exception);
                    return Result.Ok();
                }
                else
                    resumeSendingInitPacket = true;
            }
            else
            {
                // A mismatching prefix is dropped: the CRC restarts and the offset returns to 0,
                // so the whole packet is sent.
                crc32.Reset();
                info = new SelectCommandResult(info.MaxSize, 0, info.CRC32);
            }
        }

        await setPRNCommand.Invoke(0, cancellationToken).ConfigureAwait(false);

        // attempt advances only in the retry branch, so the loop either breaks on a CRC match or
        // returns after the third mismatch.
        for (var attempt = 1; attempt <= 3;)
        {
            // When resuming, no new object is created, since the device already holds part of this
            // one.
            if (!resumeSendingInitPacket)
            {
                var createResult = await createCommand.Invoke(CreateCommandType.CommmandObject, imageSize, cancellationToken)
                    .ConfigureAwait(false);
                if (!createResult)
                    return new InvalidOperationException("Failed to create command object for init packet",
                        createResult.Exception);
            }

            // One call sends everything from info.Offset to the end of the packet.
            var inputs = new TransferDataInputs(info.Offset, imageSize);
            var transferResult = await transferCommand.Invoke(inputs, progress, cancellationToken).ConfigureAwait(false);
            if (!transferResult)
                return new InvalidOperationException("Failed to transfer init packet contents to device",
                    transferResult.Exception);
            _ = transferResult.Value;
            var checkResult = await checkCommand.Invoke(cancellationToken).ConfigureAwait(false);
            if (!checkResult)
                return new InvalidOperationException("Failed to allocate read checksum command (from device)",
                    checkResult.Exception);

            var dfuState = checkResult.Value;
            info = new SelectCommandResult(info.MaxSize, dfuState.Offset, dfuState.Offset);

            // crc32 was seeded with the matching prefix when resuming, and it is the same instance
            // given to transferCommand.
            if (dfuState.CRC32 == (int)crc32.Value) break;

            if (attempt < 3)
            {
                attempt++;
                // A retry always recreates the object and sends from byte 0 with a fresh CRC.
                resumeSendingInitPacket = false;
                info = new SelectCommandResult(info.MaxSize, 0, 0);
                var seekResult = Result.Try(() => stream.Seek(0, SeekOrigin.Begin));
                if (!seekResult)
                    return new InvalidOperationException("Failed to restart stream with initial packet",
                        seekResult.Exception);
                crc32.Reset();
                continue;
            }

            // An open connection is closed before the failure is returned.
            if (device.IsConnected)
                await device.DisconnectAsync().ConfigureAwait(false);
            return new InvalidOperationException("CRC values are not matching");
        }

        // This runs after a verified transfer. The resume path that already executed a complete
        // packet returns earlier and does not reach here.
        var executeResult = await executeCommand.Invoke(cancellationToken).ConfigureAwait(false);
        if (!executeResult)
            return new InvalidOperationException("Failed to finalize init packet send", executeResult.Exception);

        return Result.Ok();
    }
}
