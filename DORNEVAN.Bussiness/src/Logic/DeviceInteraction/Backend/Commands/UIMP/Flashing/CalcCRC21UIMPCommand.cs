/*
 * Asks the device to calculate a CRC over a flash address range. The start address, end address
 * and CRC from the request are packed into a FLASHING-group CALC_CRC_2_1 command, addressed from
 * the session's source to its destination. The reply is decoded by a pipeline made of a UIMP20
 * header prepass, built from the sent header, and CRCResponseParser21. DeviceOperation runs the
 * prepared command with that pipeline.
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
internal readonly struct CalcCRC21UIMPCommand(IglaDevice device) : IProtocolCommandWithParameters<CommandArguments<CRCData<uint>>, SessionParameters>
{
    private readonly IglaDevice device = device;

    public ValueTask<Result> ExecuteAsync(CommandArguments<CRCData<uint>> request, SessionParameters parameters, CancellationToken cancellationToken)
    {
        // A token that is already cancelled returns at once, before any command bytes are
        // prepared.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        var data = request.Input;
        var cmd = new RunCommandV2<CMD_FLASH_ID, FlashCommandCRCDataLittleEndian21>(new SourcePart(parameters.Source.Source), new DestinationPart(parameters.Destination.Dest), CMD_GROUP_ID.FLASHING, CMD_FLASH_ID.CALC_CRC_2_1, new FlashCommandCRCDataLittleEndian21(data.StartAddress, data.EndAddress, data.CRC));
        // The prepass receives cmd.Header, so the command has to be built before the pipeline.
        var deserialization = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_FLASH_ID>, CRCResponseParser21>(new UIMP20HeaderPrepass<CMD_FLASH_ID>(cmd.Header), default);
        var operation = new DeviceOperation(device);

        var pCmd = PrepareCommand.FromStruct(device, cmd);

        // The ValueTask from DeviceOperation is returned without awaiting, so this method itself
        // never suspends.
        return operation.ExecuteAsync(pCmd, deserialization, request, cancellationToken);
    }
}
