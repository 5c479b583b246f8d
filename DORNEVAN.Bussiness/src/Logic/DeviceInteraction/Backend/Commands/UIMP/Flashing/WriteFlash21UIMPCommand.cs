/*
 * Sends a flash-memory write to a device as a run command in the flash-memory group, carrying the
 * start and end addresses, with the bytes to write appended after it. The command's own header
 * seeds the header pre-pass of the deserialization pipeline, so each reply is checked against it
 * before WriteFlashParser21 reads it. DeviceOperation then carries out the send and the wait for
 * the reply.
 */
using System.Buffers;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP.Flashing;

internal readonly struct WriteFlash21UIMPCommand(IglaDevice device)
    : IProtocolCommandWithParameters<CommandArguments<WriteFlashData>, SessionParameters>
{
    public ValueTask<Result> ExecuteAsync(CommandArguments<WriteFlashData> request, SessionParameters parameters,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }
        
        WriteFlashData input = request.Input;
        var command = new RunCommandV2<CMD_FLASH_ID, FlashCommandDataLittleEndian21>(
            new SourcePart(parameters.Source.Source), new DestinationPart(parameters.Destination.Dest),
            CMD_GROUP_ID.CMD_GROUP_FLASH_MEMORY, CMD_FLASH_ID.CMD_FLASH_WRITE_MEMORY,
            new FlashCommandDataLittleEndian21(input.StartAddress, input.EndAddress));

        // The pre-pass is built from command.Header so that the expected reply header matches what
        // was sent, and the parser starts from its default value.
        var deserializationPipeline =
            new DeserializationPipeline<UIMP20HeaderPrepass<CMD_FLASH_ID>, WriteFlashParser21>(
                new UIMP20HeaderPrepass<CMD_FLASH_ID>(command.Header), default);

        var deviceOperation = new DeviceOperation(device);
        // The bytes in input.Bytes are appended after the serialized command struct rather than
        // being placed inside it.
        DeviceData preparedCommand = PrepareCommand.FromStructAndAdditionalData(device, command, input.Bytes);

        return deviceOperation.ExecuteAsync(preparedCommand, deserializationPipeline, request, cancellationToken);
    }
}
