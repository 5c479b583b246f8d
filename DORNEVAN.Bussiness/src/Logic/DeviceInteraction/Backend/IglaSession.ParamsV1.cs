/*
 * Builds and sends IGLA protocol requests for one device session: reading the device name, reading
 * and writing settings in the legacy format, driving ignition-button training through trigger
 * events, and deleting all paired key fobs or phones. Every method first checks the cancellation
 * token and returns a cancelled result before anything is built or sent. Setting reads and writes
 * are handed to legacy command objects. The other methods build a header or event struct and a
 * deserialization pipeline whose prepass is given that same header, then wrap the struct into a
 * transport packet and run it through a DeviceOperation bound to the session's Device.
 * OverrideSourceCode sets the source of every request, while OverrideDestType, when set, replaces
 * the default destination: NRF for device stats and pair deletion, IGLA for trigger events.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.Legacy;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;
using DORNEVAN.Transport;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

/// <summary>
///     Logical representation of working session with single device.
/// </summary>
/// <remarks>
///     This type contains actual IGLA command implementation (write/read params, perform settings etc.) with
///     device-specific backend calls awareness. For each device connection attempts exists separate instance of this
///     type.
///     Naming of the methods contains endpoint revision (mostly to comply X-MPP interface versions) to allow different
///     command format versioning if required.
/// </remarks>
partial class IglaSession
{
    /// <summary>
    ///     Returns manufactory info (device name).
    /// </summary>
    /// <param name="argument">Command arguments.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Task</returns>
    private ValueTask<Result<string>> GetManufactoryInfoV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        // Checking here means a cancelled call never builds a packet and never touches the device;
        // the cancelled result is returned directly instead of an operation task.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<string>(cancellationToken);
        }

        // The request is a bare UIMP10 header with command code CFG_DEV_STATS and no payload; the
        // destination falls back to NRF only when OverrideDestType is null.
        var command =
            new UIMP10Header<COMMAND_CODE_NRF>(new SourcePart(this.OverrideSourceCode),
                               new DestinationPart(this.OverrideDestType ?? DEST_CODE.NRF), COMMAND_CODE_NRF.CFG_DEV_STATS);

        // The prepass receives the header that was sent, so the reply is checked against this
        // request's header before ZeroTerminatedStringParser reads the body into the returned
        // string.
        var parser = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>, ZeroTerminatedStringParser,
            string>(new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(command),
                new ZeroTerminatedStringParser(false));

        // The operation's type argument must match the pipeline's output type (string), because
        // the parsed value becomes the Result payload.
        var operation = new DeviceOperation<string>(Device);
        // Turns the header struct into the transport packet for this Device; the header struct is
        // the only thing serialized.
        var transport = PrepareCommand.FromStruct(Device, command);
        // The operation's ValueTask is returned without awaiting, so the caller observes its
        // completion, failure or cancellation directly.
        return operation.ExecuteAsync(transport, parser, argument,
            cancellationToken);
    }

    /// <summary>
    ///     Reads device parameter specified in request (legacy format).
    /// </summary>
    /// <param name="request">Legacy request format.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns></returns>
    public ValueTask<Result<SettingReadResponse>> GetParamV1Async(SettingReadRequest request,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<SettingReadResponse>(cancellationToken);
        }

        // Reading is delegated to the legacy command, which handles request building and parsing;
        // the destination comes from the request itself, not from OverrideDestType.
        var command = new SettingReadLegacyCommand(Device);
        // The second argument flags whether the NRF72 workaround applies, decided from both the
        // requested destination and the connected Device, so the same request can be encoded
        // differently per device.
        var parameters = new SettingReadCommandLegacyParameters(this.OverrideSourceCode,
            IglaHelpers.IsDeviceRequiresNRF72Workaround(request.Destination, Device));
        return command.ExecuteAsync(request, parameters, cancellationToken);
    }

    /// <summary>
    ///     Reads device parameter specified in request (legacy format).
    /// </summary>
    /// <param name="request">Legacy request format.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <typeparam name="T">Response setting value type.</typeparam>
    /// <returns></returns>
    public ValueTask<Result<SettingReadResponse<T>>> GetParamV1Async<T>(SettingReadRequest<T> request,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<SettingReadResponse<T>>(cancellationToken);
        }

        // The typed variant differs only in that the legacy command yields SettingReadResponse<T>,
        // carrying the value as T; the parameters are built the same way as in the untyped
        // overload.
        var command = new SettingReadLegacyCommand<T>(Device);
        var parameters = new SettingReadCommandLegacyParameters(this.OverrideSourceCode,
            IglaHelpers.IsDeviceRequiresNRF72Workaround(request.Destination, Device));

        return command.ExecuteAsync(request, parameters, cancellationToken);
    }

    /// <summary>
    ///     Performs setting write (legacy format).
    /// </summary>
    /// <param name="request">Legacy request.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns></returns>
    public ValueTask<Result<SettingWriteResponse>> SetParamV1Async(SettingWriteRequest request,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<SettingWriteResponse>(cancellationToken);
        }

        // Unlike reads, writes pass only the source code; no NRF72 workaround flag is computed for
        // them.
        var parameters = new GenericCommandParameters(this.OverrideSourceCode);

        var command = new SettingWriteLegacyCommand(Device);
        return command.ExecuteAsync(request, parameters, cancellationToken);
    }

    /// <summary>
    ///     Performs setting write (legacy format).
    /// </summary>
    /// <param name="request">Legacy request.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <typeparam name="T">Setting value type.</typeparam>
    public ValueTask<Result<SettingWriteResponse<T>>> SetParamV1Async<T>(SettingWriteRequest<T> request,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<SettingWriteResponse<T>>(cancellationToken);
        }

        var parameters = new GenericCommandParameters(this.OverrideSourceCode);

        // The typed write command returns SettingWriteResponse<T>; the rest of the flow matches
        // the untyped write.
        var command = new SettingWriteLegacyCommand<T>(Device);
        return command.ExecuteAsync(request, parameters, cancellationToken);
    }

    /// <summary>
    ///     Removes V2 Ignition button training.
    /// </summary>
    /// <param name="argument">Command arguments.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    public ValueTask<Result> IgnoreButtonClearV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // Clearing uses trigger event TRG_1 with action START, whereas start, stop and status all
        // use TRG_0, so the event id alone separates clearing from the learning commands.
        var command =
            new SetEventV1<TRG>(new SourcePart(this.OverrideSourceCode),
                new DestinationPart(this.OverrideDestType ?? DEST_CODE.IGLA), EVENT_ID.TRG_1, TRG.START);

        // The event-id prepass wraps a header prepass and also receives the sent event id, so a
        // reply must match both; this pipeline has no output type, so the result carries no value.
        var parser =
            new DeserializationPipeline<UIMP10EventIdPrepass, IgnoreButtonTrainingClearParser10>(
                new UIMP10EventIdPrepass(new UIMP10HeaderPrepass<COMMAND_CODE_UIMP>(command.Header), command.EventId));

        // The non-generic DeviceOperation goes with the value-less pipeline and yields a plain
        // Result.
        var operation = new DeviceOperation(Device);
        var transport = PrepareCommand.FromStruct(Device, command);
        return operation.ExecuteAsync(transport, parser, argument, cancellationToken);
    }

    /// <summary>
    ///     Starts V2 Ignition button training.
    /// </summary>
    /// <param name="argument">Command arguments.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    public ValueTask<Result<int>> IgnoreButtonLearningStartV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<int>(cancellationToken);
        }

        // Same TRG_0 event as stop and status; only the START action differs.
        var command =
            new SetEventV1<TRG>(new SourcePart(this.OverrideSourceCode),
                new DestinationPart(this.OverrideDestType ?? DEST_CODE.IGLA), EVENT_ID.TRG_0, TRG.START);

        // This pipeline has an int output type, and the parser argument is passed as default; the
        // parsed int is what the returned Result<int> carries.
        var parser =
            new DeserializationPipeline<UIMP10EventIdPrepass, IgnoreButtonTrainingStartParser10, int>(
                new UIMP10EventIdPrepass(new UIMP10HeaderPrepass<COMMAND_CODE_UIMP>(command.Header), command.EventId), default);

        // DeviceOperation<int> keeps the parser's int output as the Result payload.
        var operation = new DeviceOperation<int>(Device);
        var transport = PrepareCommand.FromStruct(Device, command);
        return operation.ExecuteAsync(transport, parser, argument,
            cancellationToken);
    }

    /// <summary>
    ///     Stops V2 Ignition button training.
    /// </summary>
    /// <param name="argument">Command arguments.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    public ValueTask<Result> IgnoreButtonLearningStopV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // Stopping reuses TRG_0 and changes only the action to STOP, so the reply prepass is the
        // same as for start while a different parser reads the body.
        var command =
            new SetEventV1<TRG>(new SourcePart(this.OverrideSourceCode),
                new DestinationPart(this.OverrideDestType ?? DEST_CODE.IGLA), EVENT_ID.TRG_0, TRG.STOP);

        var parser =
            new DeserializationPipeline<UIMP10EventIdPrepass,
                IgnoreButtonTrainingStopParser10>(
                new UIMP10EventIdPrepass(new UIMP10HeaderPrepass<COMMAND_CODE_UIMP>(command.Header), command.EventId));

        // No value is returned on success; the stop parser only decides success or failure.
        var operation = new DeviceOperation(Device);
        var transport =
            PrepareCommand.FromStruct(Device, command);
        return operation.ExecuteAsync(transport, parser, argument, cancellationToken);
    }

    /// <summary>
    ///     Subscribes for V2 Ignition button training status.
    /// </summary>
    /// <param name="argument">Command arguments.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    public ValueTask<Result> IgnoreButtonLearningStatusV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // The SUBSCRIBE action on TRG_0 asks for training status; the call itself returns a plain
        // Result with no status value in it.
        var command =
            new SetEventV1<TRG>(new SourcePart(this.OverrideSourceCode),
                new DestinationPart(this.OverrideDestType ?? DEST_CODE.IGLA), EVENT_ID.TRG_0, TRG.SUBSCRIBE);

        // The status parser decides the outcome of this reply; the returned Result carries no
        // status value.
        var parser =
            new DeserializationPipeline<UIMP10EventIdPrepass,
                IgnoreButtonTrainingStatusParser10>(
                new UIMP10EventIdPrepass(new UIMP10HeaderPrepass<COMMAND_CODE_UIMP>(command.Header), command.EventId));

        var operation = new DeviceOperation(Device);
        var transport =
            PrepareCommand.FromStruct(Device, command);
        return operation.ExecuteAsync(transport, parser, argument, cancellationToken);
    }

    /// <summary>
    ///     Removes all key fobs (V1).
    /// </summary>
    /// <param name="argument">Command arguments.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    public ValueTask<Result> RemoveAllKeyFobsV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // The request is a composite of an NRF header with command code CFG_PAIR_DELETE_ALL
        // followed by a single payload byte 0x00, serialized together as one struct.
        var command = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_NRF>, byte>(
            new UIMP10Header<COMMAND_CODE_NRF>(new SourcePart(this.OverrideSourceCode),
                new DestinationPart(this.OverrideDestType ?? DEST_CODE.NRF),
                COMMAND_CODE_NRF.CFG_PAIR_DELETE_ALL),
            0x00);

        // Only the composite's header part is given to the prepass, because replies are matched by
        // header and the payload byte plays no part in matching.
        var parser = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
            RemoveAllPeripheralsParser10>(new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(command.Header));

        var operation = new DeviceOperation(Device);
        // FromStruct serializes the whole composite, header and trailing byte, into the packet.
        var transport = PrepareCommand.FromStruct(Device, command);
        return operation.ExecuteAsync(transport, parser, argument, cancellationToken);
    }

    /// <summary>
    ///     Removes all phones (V1).
    /// </summary>
    /// <param name="argument">Command arguments.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    public ValueTask<Result> RemoveAllPhonesV1Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // Identical in shape to key fob removal; only the command code CFG_PAIR_DELETE_ALL_MT
        // differs, with the same 0x00 payload byte.
        var command = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_NRF>, byte>(
            new UIMP10Header<COMMAND_CODE_NRF>(new SourcePart(this.OverrideSourceCode),
                new DestinationPart(this.OverrideDestType ?? DEST_CODE.NRF),
                COMMAND_CODE_NRF.CFG_PAIR_DELETE_ALL_MT),
            0x00);

        // The same RemoveAllPeripheralsParser10 handles the reply for both deletion commands, and
        // the prepass tells them apart by the header that was sent.
        var parser = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>,
            RemoveAllPeripheralsParser10>(
            new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(command.Header));

        var operation = new DeviceOperation(Device);
        var transport = PrepareCommand.FromStruct(Device, command);
        // Returns the operation's ValueTask unawaited, as the other methods do, so errors surface
        // to the caller through the Result.
        return operation.ExecuteAsync(transport, parser, argument, cancellationToken);
    }
}
