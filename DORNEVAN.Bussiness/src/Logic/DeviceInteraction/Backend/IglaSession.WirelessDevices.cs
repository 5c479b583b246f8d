/*
 * Sends an NRF mode change to the secondary block, carrying the caller's CMD_NRF_ID_MODE as the
 * command's data. The reply goes through the UIMP20 header prepass and then an EnsureDataParser
 * given that same data. The call yields a plain Result with no value.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

partial class IglaSession
{
    private ValueTask<Result> ModeChangedV2Async(
        CommandArguments<CMD_NRF_ID_MODE> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        // argument.Input goes into the request as it is, with no check on the mode value made
        // here.
        var commandHeader = new RunCommandV2<CMD_NRF_ID, CMD_NRF_ID_MODE>(
            OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.SECONDARY_BLOCK,
            CMD_GROUP_ID.NRF,
            CMD_NRF_ID.MODE_CH,
            argument.Input);
        
        // The parser receives commandHeader.Data rather than argument.Input, that is, the value as
        // stored in the request struct, with byte as the second type argument.
        var pipeline = new DeserializationPipeline<
                UIMP20HeaderPrepass<CMD_NRF_ID>,
                EnsureDataParser<CMD_NRF_ID_MODE, byte>>(
                new UIMP20HeaderPrepass<CMD_NRF_ID>(commandHeader.Header),
                new EnsureDataParser<CMD_NRF_ID_MODE, byte>(commandHeader.Data));

        return new DeviceOperation(Device)
            .ExecuteAsync(PrepareCommand.FromStruct(Device, commandHeader), pipeline, argument, cancellationToken);
    }
}
