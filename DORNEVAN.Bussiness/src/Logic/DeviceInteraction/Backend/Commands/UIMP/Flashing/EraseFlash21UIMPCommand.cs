/*
 * Asks the device to erase a flash address range. The request's start and end addresses go into a
 * FLASHING-group ERASE command, addressed from the session's source to its destination. A pipeline
 * decodes the reply: a UIMP20 header prepass built from the sent header, then EraseFlashParser21.
 * DeviceOperation runs the prepared command with that pipeline.
 */
using System.Runtime.InteropServices;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP.Flashing;

[StructLayout(LayoutKind.Auto)]
internal readonly struct EraseFlash21UIMPCommand(IglaDevice device) : IProtocolCommandWithParameters<CommandArguments<EraseFlashData>, SessionParameters>
{
    private readonly IglaDevice device = device;

    public ValueTask<Result> ExecuteAsync(CommandArguments<EraseFlashData> request, SessionParameters parameters, CancellationToken cancellationToken)
    {
        // Cancellation is checked first, so a cancelled call prepares nothing.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        var data = request.Input;
        // Only the two addresses travel with ERASE, unlike the CRC command, which also carries a
        // CRC value.
        var cmd = new RunCommandV2<CMD_FLASH_ID, EraseFlashDataLittleEndian21>(new SourcePart(parameters.Source.Source), new DestinationPart(parameters.Destination.Dest), CMD_GROUP_ID.FLASHING, CMD_FLASH_ID.ERASE, new EraseFlashDataLittleEndian21(data.StartAddress, data.EndAddress));
        var deserialization = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_FLASH_ID>, EraseFlashParser21>(new UIMP20HeaderPrepass<CMD_FLASH_ID>(cmd.Header), default);
        var operation = new DeviceOperation(device);

        var pCmd = PrepareCommand.FromStruct(device, cmd);

        // The result comes straight from DeviceOperation, with no await in this method.
        return operation.ExecuteAsync(pCmd, deserialization, request, cancellationToken);
    }
}
