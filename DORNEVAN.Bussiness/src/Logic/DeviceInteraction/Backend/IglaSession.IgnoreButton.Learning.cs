/*
 * Runs the ignore-button learning cycle on the primary block. Start and stop both send the STM
 * command SLE_SLAVE_BUTTON_IGNORE and differ only in CMD_STATUS, while status queries that same
 * command with GetStatusV2. Each method takes the same steps in the same order: a cancellation
 * check, the request struct, a pipeline whose prepass is given the request header, and
 * DeviceOperation sending the struct and parsing the reply.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

partial class IglaSession
{
    /// <summary>
    /// This is the only method in the cycle that yields a value. The Result&lt;int&gt; comes from
    /// IgnoreButtonTrainingStartParser20, through the pipeline with three type arguments and
    /// DeviceOperation&lt;int&gt;.
    /// </summary>
    private ValueTask<Result<int>> IgnoreButtonLearningStartV2Async(
        CommandArguments argument, CancellationToken cancellationToken)
    {
        // A token cancelled before the call returns without sending anything. The generic
        // Result.Cancelled<int> keeps the return type Result<int>.
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled<int>(cancellationToken);

        var commandHeader = new RunCommandV2<CMD_STM_ID, CMD_STATUS>(
            OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.PRIMARY_BLOCK,
            CMD_GROUP_ID.STM,
            CMD_STM_ID.SLE_SLAVE_BUTTON_IGNORE,
            CMD_STATUS.START);

        var pipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_STM_ID>,
            IgnoreButtonTrainingStartParser20, int>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(commandHeader.Header),
            new IgnoreButtonTrainingStartParser20());

        return new DeviceOperation<int>(Device)
            .ExecuteAsync(PrepareCommand.FromStruct(Device, commandHeader), pipeline, argument, cancellationToken);
    }
    
    private ValueTask<Result> IgnoreButtonLearningStopV2Async(
        CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        var commandHeader = new RunCommandV2<CMD_STM_ID, CMD_STATUS>(
            OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.PRIMARY_BLOCK,
            CMD_GROUP_ID.STM,
            CMD_STM_ID.SLE_SLAVE_BUTTON_IGNORE,
            CMD_STATUS.STOP);

        // The stop parser is passed as default, whereas the start parser is constructed with new.
        var pipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_STM_ID>,
            IgnoreButtonTrainingStopParser20>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(commandHeader.Header),
            default);

        return new DeviceOperation(Device)
            .ExecuteAsync(PrepareCommand.FromStruct(Device, commandHeader), pipeline, argument, cancellationToken);
    }

    /// <summary>
    /// Returns a plain Result, so whatever IgnoreButtonTrainingStatusParser20 reads is not handed
    /// back to the caller as a typed value.
    /// </summary>
    private ValueTask<Result> IgnoreButtonLearningStatusV2Async(
        CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        // GetStatusV2 is built without a CMD_STATUS argument, unlike the start and stop requests.
        var commandHeader = new GetStatusV2<CMD_STM_ID>(
            OverrideSourceCode,
            OverrideDestType ?? DEST_CODE.PRIMARY_BLOCK,
            CMD_GROUP_ID.STM,
            CMD_STM_ID.SLE_SLAVE_BUTTON_IGNORE);
        
        var pipeline = new DeserializationPipeline<
                UIMP20HeaderPrepass<CMD_STM_ID>,
                IgnoreButtonTrainingStatusParser20>(
                new UIMP20HeaderPrepass<CMD_STM_ID>(commandHeader.Header), default);

        return new DeviceOperation(Device)
            .ExecuteAsync(PrepareCommand.FromStruct(Device, commandHeader), pipeline, argument, cancellationToken);
    }
}
