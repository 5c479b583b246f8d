/*
 * Builds UIMP 2.0 boot-flash and file-system request frames for the device and runs each through a
 * DeviceOperation. Each method follows the same order: return a cancelled result if the token has
 * already fired, build a RunCommandV2 frame, build a DeserializationPipeline whose header prepass
 * is seeded from that frame's header, serialize the frame (plus any payload) with PrepareCommand,
 * and hand both to ExecuteAsync. The source part comes from OverrideSourceCode, and the
 * destination is OverrideDestType or STM when that is null. FileOpenAsync and FileWriteAsync pick
 * a V20 or V21 variant from the device type and its STM firmware major version.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal partial class IglaSession   
    {
        private ValueTask<Result> EraseFlashAsyncV20(CommandArguments<EraseFlashData> argument, CancellationToken cancellationToken)
        {
            // Checked before any frame or buffer is built, so a cancelled call allocates nothing
            // and never reaches the device.
            if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);
            
            // The ERASE sub-command is the frame's only data, so no payload follows the frame.
            var frame = new RunCommandV2<CMD_BOOT_ID, FLASH_CMD>(
                    new SourcePart(OverrideSourceCode),
                    new DestinationPart(OverrideDestType ?? DEST_CODE.STM),
                    CMD_GROUP_ID.BOOT,
                    CMD_BOOT_ID.FLASH,
                    FLASH_CMD.ERASE 
            );
            

            // The prepass gets a copy of the request header to work against the reply header; the
            // erase parser starts from its default state.
            var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_BOOT_ID>, EraseFlashParser20>(
                new(in frame.Header),
                default
            );

            var command = new DeviceOperation(Device);
            
            // FromStruct serializes the frame alone, unlike the write paths, which append extra
            // bytes.
            var data = PrepareCommand.FromStruct(Device, in frame);

            var task = command.ExecuteAsync(data, pipeline, argument, cancellationToken);

            return task;
        }

        /// <summary>
        /// Sends a flash write whose frame data carries the start and end addresses, with the bytes
        /// to write appended after the frame.
        /// </summary>
        private ValueTask<Result> WriteFlashAsyncV20(CommandArguments<WriteFlashData> argument, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);

            var input = argument.Input;

            var frame = new RunCommandV2<CMD_BOOT_ID, FlashCommandDataLittleEndian20>(
                    new SourcePart(OverrideSourceCode),
                    new DestinationPart(OverrideDestType ?? DEST_CODE.STM),
                    CMD_GROUP_ID.BOOT,
                    CMD_BOOT_ID.FLASH,
                    new FlashCommandDataLittleEndian20(
                        FLASH_CMD.WRITE,
                        input.StartAddress,
                        input.EndAddress
                    )
            );

            // This pipeline names only the header prepass and no body parser type, unlike the
            // erase and CRC pipelines.
            var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_BOOT_ID>>(
                new(in frame.Header)
            );

            var command = new DeviceOperation(Device);
            
            // input.Bytes is appended to the serialized frame as the payload; the frame itself
            // holds only the sub-command and address range.
            var data = PrepareCommand.FromStructAndAdditionalData(Device, in frame, input.Bytes);

            var task = command.ExecuteAsync(data, pipeline, argument, cancellationToken);

            return task;
        }

        /// <summary>
        /// Sends the CRC for a flash address range using the WRITE_CRC sub-command, with all values
        /// inside the frame data and no extra payload.
        /// </summary>
        private ValueTask<Result> WriteCrcAsyncV20(CommandArguments<CRCData<ushort>> argument, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);

            var input = argument.Input;

            var frame = new RunCommandV2<CMD_BOOT_ID, FlashCommandCRCDataLittleEndian20>(
                    new SourcePart(OverrideSourceCode),
                    new DestinationPart(OverrideDestType ?? DEST_CODE.STM),
                    CMD_GROUP_ID.BOOT,
                    CMD_BOOT_ID.FLASH,
                    new FlashCommandCRCDataLittleEndian20(
                        FLASH_CMD.WRITE_CRC,
                        input.StartAddress,
                        input.EndAddress,
                        input.CRC
                    )
            );

            // The parser is given the CRC read back from the built frame, so it holds exactly the
            // value that went into the request.
            var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_BOOT_ID>, CRCResponseParser20>(
                new(in frame.Header),
                new CRCResponseParser20(frame.Data.CRC)
            );

            var command = new DeviceOperation(Device);
            
            var data = PrepareCommand.FromStruct(Device, in frame);

            var task = command.ExecuteAsync(data, pipeline, argument, cancellationToken);

            return task;
        }

        /// <summary>
        /// Public entry point for opening a file; it selects the protocol variant and does no work
        /// of its own.
        /// </summary>
        public ValueTask<Result> FileOpenAsync(CommandArguments<FileOpenData> argument, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);

            var currentType = Device.NRFDeviceType;

            var currentVersion = Device.STMVersionProperty.Value;

            // V20 is used if either condition holds. For example, an IglaX device with STM major 1
            // goes to V20, an IglaX device with major 2 or higher goes to V21, and a non-IglaX
            // device goes to V20 whatever its version.
            if (!currentType.IsIglaXDevice() || currentVersion.MajorVersion < 2)
            {
                return FileOpenV20Async(argument, cancellationToken);
            }

            return FileOpenV21Async(argument, cancellationToken);
        }


        private ValueTask<Result> FileOpenV20Async(CommandArguments<FileOpenData> argument, CancellationToken cancellationToken)
        {

            if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);

            var input = argument.Input;

            string fileName = input.FileName;

            // The buffer is a heap array sized by OutputBufferSize for this file name, and its
            // contents are not zeroed, so every byte must be written before it can be sent.
            var stackBytes = GC.AllocateUninitializedArray<byte>(FOpenArguments.OutputBufferSize(fileName));

            int bytesWritten = FOpenArguments.TryWriteData(input.Mode, fileName, stackBytes);

            // A short write is rejected here so the uninitialized tail of the buffer is never
            // sent. Only bytesWritten equal to the full length goes on.
            if (bytesWritten < stackBytes.Length)
            {
                return  Result.InvalidOperation("Unable to create required parameters for write command");
            }

            // The open frame has no typed data part; the mode and name bytes travel as the
            // appended payload.
            var frame = new RunCommandV2<CMD_FS_ID>(
                    new SourcePart(OverrideSourceCode),
                    new DestinationPart(OverrideDestType ?? DEST_CODE.STM),
                    CMD_GROUP_ID.FS,
                    CMD_FS_ID.OPEN
            );

            // FileOpenParser20 is the only thing that sets this variant apart from
            // FileOpenV21Async, apart from the error text.
            var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FileOpenParser20>(
                new(in frame.Header),
                default
            );

            var command = new DeviceOperation(Device);
            
            // Only the first bytesWritten bytes are appended. After the check above, that is the
            // whole buffer.
            var data = PrepareCommand.FromStructAndAdditionalData(Device, in frame, stackBytes.AsSpan(0, bytesWritten));

            return command.ExecuteAsync(data, pipeline, argument, cancellationToken);;
        }

        /// <summary>
        /// Same steps as FileOpenV20Async, but the reply is read with FileOpenParser21.
        /// </summary>
        private ValueTask<Result> FileOpenV21Async(CommandArguments<FileOpenData> argument, CancellationToken cancellationToken)
        {

            if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);

            var input = argument.Input;

            string fileName = input.FileName;

            var stackBytes = GC.AllocateUninitializedArray<byte>(FOpenArguments.OutputBufferSize(fileName));

            int bytesWritten = FOpenArguments.TryWriteData(input.Mode, fileName, stackBytes);

            if (bytesWritten < stackBytes.Length)
            {
                return  Result.InvalidOperation("Unable to create required parameters for open command");
            }

            var frame = new RunCommandV2<CMD_FS_ID>(
                    new SourcePart(OverrideSourceCode),
                    new DestinationPart(OverrideDestType ?? DEST_CODE.STM),
                    CMD_GROUP_ID.FS,
                    CMD_FS_ID.OPEN
            );

            // FileOpenParser21 reads the reply for devices that pass the version check in
            // FileOpenAsync.
            var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FileOpenParser21>(
                new(in frame.Header),
                default
            );

            var command = new DeviceOperation(Device);
            
            var data = PrepareCommand.FromStructAndAdditionalData(Device, in frame, stackBytes.AsSpan(0, bytesWritten));

            return command.ExecuteAsync(data, pipeline, argument, cancellationToken);;
        }


        /// <summary>
        /// Reads from an open file and yields the returned bytes as a Result of byte array.
        /// </summary>
        private ValueTask<Result<byte[]>> FileReadV20Async(CommandArguments<FileReadData> argument, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled<byte[]>(cancellationToken);

            var frame = new RunCommandV2<CMD_FS_ID>(
                    new SourcePart(OverrideSourceCode),
                    new DestinationPart(OverrideDestType ?? DEST_CODE.STM),
                    CMD_GROUP_ID.FS,
                    CMD_FS_ID.READ
            );

            // The third type argument makes the pipeline produce a byte array, which must match
            // the DeviceOperation result type below.
            var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FileReadParser20, byte[]>(
                new(in frame.Header),
                default
            );

            var command = new DeviceOperation<byte[]>(Device);
            
            // The read request carries the byte count asked for, 4 bytes in the same order as the
            // length in the reply.
            var data = PrepareCommand.FromStructAndAdditionalData(Device, in frame, BitConverter.GetBytes(argument.Input.Bytes));

            return command.ExecuteAsync(data, pipeline, argument, cancellationToken);
        }


        /// <summary>
        /// Public entry point for file writes; it uses the same device-type and STM-major rule as
        /// FileOpenAsync to choose a variant.
        /// </summary>
        public ValueTask<Result<int>> FileWriteAsync(CommandArguments<FileWriteData> argument, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Result.Cancelled<int>(cancellationToken);

            var currentType = Device.NRFDeviceType;

            var currentVersion = Device.STMVersionProperty.Value;

            if (!currentType.IsIglaXDevice() || currentVersion.MajorVersion < 2)
            {
                return FileWriteV20Async(argument, cancellationToken);
            }

            return FileWriteV21Async(argument, cancellationToken);
        }


        private ValueTask<Result<int>> FileWriteV20Async(CommandArguments<FileWriteData> argument, CancellationToken cancellationToken)
        {

            if (cancellationToken.IsCancellationRequested) return Result.Cancelled<int>(cancellationToken);

            var input = argument.Input;

            var frame = new RunCommandV2<CMD_FS_ID>(
                new SourcePart(OverrideSourceCode),
                new DestinationPart(OverrideDestType ?? DEST_CODE.STM),
                CMD_GROUP_ID.FS,
                CMD_FS_ID.WRITE
            );

            // FileWriteParser20 yields an int result from the reply.
            var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FileWriteParser20, int>(
                new(in frame.Header),
                default
            );

            var command = new DeviceOperation<int>(Device);
            
            // The caller's data is appended directly after the write frame; the frame itself
            // carries no length or offset.
            var data = PrepareCommand.FromStructAndAdditionalData(Device, in frame, input.Data.Span);

            return command.ExecuteAsync(data, pipeline, argument, cancellationToken);;
        }
    }
}
