/*
 * Clears the ignore-button setting by writing the byte 0 to the PARAM_ID.SLE_SLAVE_RCU_COUNT
 * parameter over the V2 protocol. One SetParamV2 request is built. Its header goes to the reply
 * prepass and its value to the body parser. DeviceOperation then sends the serialized struct and
 * runs the reply through that pipeline.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

partial class IglaSession
{
    private ValueTask<Result> IgnoreButtonClearV2Async(
        CommandArguments argument, CancellationToken cancellationToken)
    {
        // The token is checked only once, before anything is built, so a token that is already
        // cancelled sends nothing. Cancellation after this point is left to ExecuteAsync, which
        // receives the same token.
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        // With no OverrideDestType set, the request goes to DEST_CODE.PRIMARY_BLOCK.
        var setParamHeader = new SetParamV2<byte>(
            OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.PRIMARY_BLOCK,
            PARAM_ID.SLE_SLAVE_RCU_COUNT,
            0);

        var pipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<PARAM_ID>,
            GetSetParamParser<EnsureDataParser<byte>>>(
            new UIMP20HeaderPrepass<PARAM_ID>(setParamHeader.Header),
            new GetSetParamParser<EnsureDataParser<byte>>(new EnsureDataParser<byte>(setParamHeader.Value)));

        return new DeviceOperation(Device)
            .ExecuteAsync(PrepareCommand.FromStruct(Device, setParamHeader), pipeline, argument, cancellationToken);
    }
}
