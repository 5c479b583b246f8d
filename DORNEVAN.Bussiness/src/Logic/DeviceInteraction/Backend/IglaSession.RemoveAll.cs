/*
 * Sends the four clear-all commands of the NRF command group, for key fobs, phones, sirens and
 * relays. Each goes to DEST_CODE.SECONDARY_BLOCK unless OverrideDestType is set. The four methods
 * are identical except for the CMD_NRF_ID value, so an edit to the shared steps has to be repeated
 * in each. Each pipeline holds only the UIMP20 header prepass and no body parser, so the outcome
 * rests on the header stage alone.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

partial class IglaSession
{
    /// <summary>
    /// The order matches the rest of the session: a cancellation check, the request, a pipeline
    /// built from the request header, then ExecuteAsync with the serialized struct.
    /// </summary>
    private ValueTask<Result> RemoveAllKeyFobsV2Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        // RunCommandV2 is built here with one type argument and no status argument, so only the
        // group and the DEVICES_CLEAR command identify the request.
        var commandHeader = new RunCommandV2<CMD_NRF_ID>(
            OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.SECONDARY_BLOCK,
            CMD_GROUP_ID.NRF,
            CMD_NRF_ID.DEVICES_CLEAR);

        // The prepass is given the request's own header, the same pattern used for every command
        // in this session.
        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_NRF_ID>>(
            new UIMP20HeaderPrepass<CMD_NRF_ID>(commandHeader.Header));

        return new DeviceOperation(Device)
            .ExecuteAsync(PrepareCommand.FromStruct(Device, commandHeader), pipeline, argument, cancellationToken);
    }
    
    private ValueTask<Result> RemoveAllPhonesV2Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        // Only PHONE_CLEAR differs from RemoveAllKeyFobsV2Async.
        var commandHeader = new RunCommandV2<CMD_NRF_ID>(
            OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.SECONDARY_BLOCK,
            CMD_GROUP_ID.NRF,
            CMD_NRF_ID.PHONE_CLEAR);

        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_NRF_ID>>(
            new UIMP20HeaderPrepass<CMD_NRF_ID>(commandHeader.Header));
        
        return new DeviceOperation(Device)
            .ExecuteAsync(PrepareCommand.FromStruct(Device, commandHeader), pipeline, argument, cancellationToken);
    }
    
    private ValueTask<Result> RemoveAllSirenV2Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        // Only SIREN_CLEAR differs from the other clear-all methods.
        var commandHeader = new RunCommandV2<CMD_NRF_ID>(
            OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.SECONDARY_BLOCK,
            CMD_GROUP_ID.NRF,
            CMD_NRF_ID.SIREN_CLEAR);

        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_NRF_ID>>(
            new UIMP20HeaderPrepass<CMD_NRF_ID>(commandHeader.Header));
        
        return new DeviceOperation(Device)
            .ExecuteAsync(PrepareCommand.FromStruct(Device, commandHeader), pipeline, argument, cancellationToken);
    }
    
    private ValueTask<Result> RemoveAllRelayV2Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);
        
        // Only RELAY_CLEAR differs from the other clear-all methods.
        var commandHeader = new RunCommandV2<CMD_NRF_ID>(
            OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.SECONDARY_BLOCK,
            CMD_GROUP_ID.NRF,
            CMD_NRF_ID.RELAY_CLEAR);

        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_NRF_ID>>(
            new UIMP20HeaderPrepass<CMD_NRF_ID>(commandHeader.Header));
        
        return new DeviceOperation(Device)
            .ExecuteAsync(PrepareCommand.FromStruct(Device, commandHeader), pipeline, argument, cancellationToken);
    }
}
