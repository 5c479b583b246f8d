/*
 * Implements the device file-system commands (write, close, format, remove, find entry) plus an
 * NRF state query, all sent over one session's Device. Each command follows the same path: it
 * builds a UIMP20 command struct whose source comes from OverrideSourceCode and whose destination
 * comes from OverrideDestType or a default. It then builds a deserialization pipeline whose header
 * prepass is constructed from that same request header, and executes the message through a
 * DeviceOperation. Writes and closes choose between two protocol variants from the device type and
 * STM major version. Packet writes are split into two calls: PrepareFileWritePackets builds the
 * messages ahead of time, and PreparedFileWritePacketsAsync sends each one.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Logging;
using DORNEVAN.Transport;
using Author.GlobalConf;
using IglaLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    /// <summary>
    /// Class responsible for communication with IGLA devices based on single communication session.
    /// </summary>
    internal partial class IglaSession
    {
        /// <summary>
        /// Sends one file-write command with the caller's bytes appended as payload after the
        /// struct, and returns the integer that FileWriteParser21 decodes from the reply.
        /// </summary>
        private async ValueTask<Result<int>> FileWriteV21Async(CommandArguments<FileWriteData> argument, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled<int>(cancellationToken);

            var input = argument.Input;
            // The destination is the loader unless OverrideDestType is set; the same default is
            // used by every file-system command here.
            var data = new RunCommandV2<CMD_FS_ID>(new SourcePart(OverrideSourceCode), new DestinationPart(OverrideDestType ?? DEST_CODE.DEST_LOADER), CMD_GROUP_ID.CMD_GRP_FS, CMD_FS_ID.CMD_FILE_WRITE);

            var parser = new FileWriteParser21();
            // The prepass is built from this request's header, so the pipeline is tied to this one
            // message and is not reused.
            DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FileWriteParser21, int> deserializer = new(new UIMP20HeaderPrepass<CMD_FS_ID>(data.Header), parser);

            var deviceOperation = new DeviceOperation<int>(Device);
            var deviceMessage = PrepareCommand.FromStructAndAdditionalData<RunCommandV2<CMD_FS_ID>>(Device, data, input.Data.Span);

            var result = await deviceOperation.ExecuteAsync(deviceMessage, deserializer, argument, cancellationToken);
            return result;
        }

        /// <summary>
        /// This is a lazy iterator, so no message is built until the caller enumerates it, and each
        /// enumeration builds new messages.
        /// </summary>
        public IEnumerable<FilePacket> PrepareFileWritePackets(ReadOnlyMemory<byte> binaries, int packetLength)
        {
            // Payload room per packet is the requested packet length minus the UIMP20 header; for
            // example, a packetLength of 512 leaves 512 minus UIMP20Header<CMD_FS_ID>.Size bytes
            // for file data.
            int additionalDataPacketLength = packetLength - Protocol.Headers.UIMP20Header<CMD_FS_ID>.Size;

            // A single command struct is shared by every packet; only the appended payload differs
            // between messages.
            var data = new RunCommandV2<CMD_FS_ID>(new SourcePart(OverrideSourceCode), new DestinationPart(OverrideDestType ?? DEST_CODE.DEST_LOADER), CMD_GROUP_ID.CMD_GRP_FS, CMD_FS_ID.CMD_FILE_WRITE);

            var packetizer = binaries.Packetize(additionalDataPacketLength);
            foreach (var packet in packetizer)
            {
                var deviceMessage = PrepareCommand.FromStructAndAdditionalData<RunCommandV2<CMD_FS_ID>>(Device, data, packet.Span);

                // The recorded size is the payload length of the chunk, not the full message
                // length, so callers can count file bytes written.
                yield return new FilePacket(deviceMessage, packet.Size);
            }
        }

        /// <summary>
        /// Sends one packet from PrepareFileWritePackets and returns the number of file bytes it
        /// accounts for, or a cancelled or invalid-operation result.
        /// </summary>
        public ValueTask<Result<int>> PreparedFileWritePacketsAsync(FilePacket packet, DeviceTimings timings, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled<int>(cancellationToken);

            // logic from: lib_afiglahex_fs.cpp: static result_t write_file_v2A(unsigned8_t *buffer,const size_t &buffer_size
            // other logic from: lib_afiglahex_hexboot.cpp: void create_true_firmware_file
            //   native2IglaX, native2Wul, ...
            var version = Device.STMVersionProperty.Value;
            // For example, an IglaX device with STM major version 1 takes the V2A path, an IglaX
            // with major version 2 or higher takes V2B, and any non-IglaX device takes V2A
            // whatever its version.
            if (!Device.NRFDeviceType.IsIglaXDevice() || version.MajorVersion < 2)
            {
                return PreparedFileWritePacketsV2AAsync(packet, timings, cancellationToken);
            }
            else
            {
                return PreparedFileWritePacketsV2BAsync(packet, timings, cancellationToken);
            }
        }

        /// <summary>
        /// Sends the packet in a single CallSetFileDataPacket20Async call; on success it reports
        /// the whole packet.Size, and on failure it logs and reports no bytes.
        /// </summary>
        private async ValueTask<Result<int>> PreparedFileWritePacketsV2AAsync(FilePacket packet, DeviceTimings timings, CancellationToken cancellationToken)
        {
            var written = 0;
            var result = await CallSetFileDataPacket20Async(packet, timings, cancellationToken);
            if (!result)
            {
                logger.ZeroLogError("Unable write packet directly to Iglax");
                return Result.InvalidOperation<int>($"Unable write packet to Iglax");
            }
            written += packet.Size;
            return written;
        }

        /// <summary>
        /// Walks the packet payload in steps of at most Faults.MaxBinSize and calls
        /// DownloadFileAsync once per step; an empty packet makes no calls and returns 0.
        /// </summary>
        private async ValueTask<Result<int>> PreparedFileWritePacketsV2BAsync(FilePacket packet, DeviceTimings timings, CancellationToken cancellationToken)
        {
            // max chunk of payload can be split between two buffer
            byte[] buffer = new byte[Faults.MaxBinSize + 16];
            int written = 0;
            // split is always 16, the extra room allocated beyond Faults.MaxBinSize.
            var split = buffer.Length - Faults.MaxBinSize;

            var source = packet.Size;

            while (source > 0)
            {
                // left is at least 1 while source is positive, because written is always brought
                // back below Faults.MaxBinSize after a send, so the loop always ends.
                var left = Math.Min(source, Faults.MaxBinSize - written);

                packet.Data.AsReadOnlySpan().Slice(written, left).CopyTo(buffer);


                source -= left;
                written += left;

                // Because left never takes written past Faults.MaxBinSize, this condition means
                // either a full step is filled or the payload is exhausted; if MaxBinSize were 100
                // and the packet 250 bytes, steps of 100, 100 and 50 give three DownloadFileAsync
                // calls.
                if (written >= Faults.MaxBinSize || source == 0)
                {
                    if (written == Faults.MaxBinSize)
                    {
                        var result = await DownloadFileAsync(packet, timings, cancellationToken);
                        if (!result)
                        {
                            logger.ZeroLogError("Unable write packet directly to Iglax");
                            return Result.InvalidOperation<int>($"Unable write packet to Iglax");
                        }

                        // After a full step, the first split bytes of the buffer are copied to the
                        // region just past Faults.MaxBinSize, and written drops back to 0.
                        Buffer.BlockCopy(buffer, 0, buffer, Faults.MaxBinSize, split);
                        written -= Faults.MaxBinSize;
                    }
                    else
                    {
                        // Reached only for the last, partial step, when the payload runs out
                        // before a full Faults.MaxBinSize step.
                        var result = await DownloadFileAsync(packet, timings, cancellationToken);
                        if (!result)
                        {
                            logger.ZeroLogError("Unable write packet to Iglax");
                            return Result.InvalidOperation<int>($"Unable write packet to Iglax");
                        }

                        written = 0;
                    }
                }
            }
            // Every chunk went out, so the whole packet's file data was written.
            return packet.Size;
        }

        /// <summary>
        /// Closes the open file using the same device-type and version rule as
        /// PreparedFileWritePacketsAsync, so a write and its close stay on the same protocol
        /// variant.
        /// </summary>
        public ValueTask<Result> FileCloseAsync(CommandArguments arguments, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled(cancellationToken);

            var version = Device.STMVersionProperty.Value;
            if (!Device.NRFDeviceType.IsIglaXDevice() || version.MajorVersion < 2)
            {
                return FileCloseV20Async(arguments, cancellationToken);
            }
            else
            {
                return FileCloseV21Async(arguments, cancellationToken);
            }
        }

        /// <summary>
        /// The close command carries no payload, and the parser reports only success or failure.
        /// </summary>
        private async ValueTask<Result> FileCloseV20Async(CommandArguments argument, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled(cancellationToken);

            var data = new RunCommandV2<CMD_FS_ID>(new SourcePart(OverrideSourceCode), new DestinationPart(OverrideDestType ?? DEST_CODE.DEST_LOADER), CMD_GROUP_ID.CMD_GRP_FS, CMD_FS_ID.CMD_FILE_CLOSE);

            var parser = new FileCloseParser20();
            DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FileCloseParser20> deserializer = new(new UIMP20HeaderPrepass<CMD_FS_ID>(data.Header), parser);

            var deviceOperation = new DeviceOperation(Device);
            var deviceMessage = PrepareCommand.FromStruct<RunCommandV2<CMD_FS_ID>>(Device, data);

            var result = await deviceOperation.ExecuteAsync(deviceMessage, deserializer, argument, cancellationToken);
            return result;
        }

        /// <summary>
        /// This is the same as FileCloseV20Async except that the reply is read by
        /// FileCloseParser21.
        /// </summary>
        private async ValueTask<Result> FileCloseV21Async(CommandArguments argument, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled(cancellationToken);

            var data = new RunCommandV2<CMD_FS_ID>(new SourcePart(OverrideSourceCode), new DestinationPart(OverrideDestType ?? DEST_CODE.DEST_LOADER), CMD_GROUP_ID.CMD_GRP_FS, CMD_FS_ID.CMD_FILE_CLOSE);

            var parser = new FileCloseParser21();
            DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FileCloseParser21> deserializer = new(new UIMP20HeaderPrepass<CMD_FS_ID>(data.Header), parser);

            var deviceOperation = new DeviceOperation(Device);
            var deviceMessage = PrepareCommand.FromStruct<RunCommandV2<CMD_FS_ID>>(Device, data);

            var result = await deviceOperation.ExecuteAsync(deviceMessage, deserializer, argument, cancellationToken);
            return result;
        }

        /// <summary>
        /// Sends a format command with no payload to the loader (or the override destination) and
        /// reports only success or failure.
        /// </summary>
        private async ValueTask<Result> FSFormatV20Async(CommandArguments arguments, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled(cancellationToken);

            var data = new RunCommandV2<CMD_FS_ID>(new SourcePart(OverrideSourceCode), new DestinationPart(OverrideDestType ?? DEST_CODE.DEST_LOADER), CMD_GROUP_ID.CMD_GRP_FS, CMD_FS_ID.CMD_FS_FORMAT);

            var parser = new FSFormatParser20();
            DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FSFormatParser20> deserializer = new(new UIMP20HeaderPrepass<CMD_FS_ID>(data.Header), parser);

            var deviceOperation = new DeviceOperation(Device);
            var deviceMessage = PrepareCommand.FromStruct(Device, data);

            var result = await deviceOperation.ExecuteAsync(deviceMessage, deserializer, arguments, cancellationToken);
            return result;
        }

        /// <summary>
        /// Encodes the path into a payload, then sends a remove-file command.
        /// </summary>
        private async ValueTask<Result> FSRemoveFileV20Async(CommandArguments<FSRemoveFileData> arguments, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled(cancellationToken);

            var input = arguments.Input;
            var path = input.Path;

            // The buffer is sized exactly for the encoded path, so a shorter write means encoding
            // failed, and the method returns before any device traffic.
            var buffer = new byte[FSPathArguments.OutputBufferSize(path)];
            if (FSPathArguments.TryWriteData(path, buffer) < buffer.Length)
            {
                return Result.InvalidOperation("Unable to create required parameters for remove file command");
            }

            var data = new RunCommandV2<CMD_FS_ID>(new SourcePart(OverrideSourceCode), new DestinationPart(OverrideDestType ?? DEST_CODE.DEST_LOADER), CMD_GROUP_ID.CMD_GRP_FS, CMD_FS_ID.CMD_FS_REMFILE);

            var parser = new FSRemoveFileParser20();
            DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FSRemoveFileParser20> deserializer = new(new UIMP20HeaderPrepass<CMD_FS_ID>(data.Header), parser);

            var deviceOperation = new DeviceOperation(Device);
            var deviceMessage = PrepareCommand.FromStructAndAdditionalData(Device, data, buffer);

            var result = await deviceOperation.ExecuteAsync(deviceMessage, deserializer, arguments, cancellationToken);
            return result;
        }

        /// <summary>
        /// Sends a find command for the encoded path and returns the FSEntry decoded from the
        /// reply; path encoding failures are handled as in FSRemoveFileV20Async.
        /// </summary>
        private async ValueTask<Result<FSEntry>> FSFindEntryV20Async(CommandArguments<FSFindEntryData> arguments, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled<FSEntry>(cancellationToken);

            var input = arguments.Input;
            var path = input.Path;
            var findFirst = input.FindFirst;

            var buffer = new byte[FSPathArguments.OutputBufferSize(path)];
            if (FSPathArguments.TryWriteData(path, buffer) < buffer.Length)
            {
                return Result.InvalidOperation<FSEntry>("Unable to create required parameters for find first command");
            }

            // FindFirst selects CMD_FS_FINDFIRST; otherwise the same path payload is sent with
            // CMD_FS_FINDNEXT.
            var data = new RunCommandV2<CMD_FS_ID>(new SourcePart(OverrideSourceCode), new DestinationPart(OverrideDestType ?? DEST_CODE.DEST_LOADER), CMD_GROUP_ID.CMD_GRP_FS, findFirst ? CMD_FS_ID.CMD_FS_FINDFIRST : CMD_FS_ID.CMD_FS_FINDNEXT);

            var parser = new FSFindEntryParser20();
            DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FSFindEntryParser20, FSEntry> deserializer = new(new UIMP20HeaderPrepass<CMD_FS_ID>(data.Header), parser);

            var deviceOperation = new DeviceOperation<FSEntry>(Device);
            var deviceMessage = PrepareCommand.FromStructAndAdditionalData(Device, data, buffer);

            var result = await deviceOperation.ExecuteAsync(deviceMessage, deserializer, arguments, cancellationToken);
            return result;
        }

        #region ExecSpecial

        /// <summary>
        /// Queries the NRF state and maps the reply's byte onto CMD_NRF_ID_MODE.
        /// </summary>
        private async ValueTask<Result<CMD_NRF_ID_MODE>> GetNRFStateV2Async(CommandArguments argument, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled<CMD_NRF_ID_MODE>(cancellationToken);

            // Prepare data and deserializer
            var data = new GetStatusV2<CMD_NRF_ID>(new SourcePart(OverrideSourceCode), new DestinationPart(OverrideDestType ?? DEST_CODE.DEST_IGLAX), CMD_GROUP_ID.CMD_GRP_NRF, CMD_NRF_ID.CMD_NRF_GET_STATE);

            // Unlike the file-system commands, this uses a GetStatusV2 struct in the NRF group and
            // defaults its destination to DEST_IGLAX instead of the loader.
            var parser = new ByteMappedParser<CMD_NRF_ID_MODE>();
            DeserializationPipeline<UIMP20HeaderPrepass<CMD_NRF_ID>, ByteMappedParser<CMD_NRF_ID_MODE>, CMD_NRF_ID_MODE> deserializer = new(new UIMP20HeaderPrepass<CMD_NRF_ID>(data.Header), parser);

            var deviceOperation = new DeviceOperation<CMD_NRF_ID_MODE>(Device);
            // There is no payload, so the message is built from the struct alone.
            var deviceMessage = PrepareCommand.FromStruct(Device, data);

            var result = await deviceOperation.ExecuteAsync(deviceMessage, deserializer, argument, cancellationToken);
            return result;
        }

        #endregion ExecSpecial
    }
}
