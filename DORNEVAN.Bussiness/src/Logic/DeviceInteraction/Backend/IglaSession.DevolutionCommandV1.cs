/*
 * Builds and sends device commands for several tasks: removing all sirens or relays, setting a
 * mode, training buttons, resetting settings, rebooting and entering the bootloader. Each method
 * first checks for cancellation. It then builds a request struct and a deserialization pipeline
 * whose prepass is seeded with that same request header, so the reply can be matched against what
 * was sent. It hands both to a new DeviceOperation over the session's Device. The methods share
 * only OverrideSourceCode and OverrideDestType. When no destination override is set, the
 * destination defaults to NRF for command-code requests and LOCAL for event and status requests.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using Author.GlobalConf;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

partial class IglaSession
{
    /// <summary>
    /// Sends a header-only RemoveAllSirens command with no payload and parses the reply with
    /// RemoveAllPeripheralsParser10 in its default state.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result> RemoveAllSirenV1Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        // An already-cancelled token yields a completed Cancelled result before any struct is
        // built or the device is touched.
        if(cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        var header = new UIMP10Header<COMMAND_CODE_NRF>(new(this.OverrideSourceCode), new(this.OverrideDestType.GetValueOrDefault(DEST_CODE.NRF)), COMMAND_CODE_NRF.RemoveAllSirens);
        // The prepass gets the exact header being sent, so the reply's header is checked against
        // this request; the parser needs no seed data and is passed as default.
        var pipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>, RemoveAllPeripheralsParser10>(new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(header), default);

        // A fresh DeviceOperation is created per call, and PrepareCommand.FromStruct turns the
        // header struct into the command sent to this.Device.
        return new DeviceOperation(this.Device).ExecuteAsync(
            PrepareCommand.FromStruct(this.Device, header),
            pipeline,
            argument,
            cancellationToken
        );
    }

    /// <summary>
    /// Identical to RemoveAllSirenV1Async except for the RemoveAllReleys command code; both share
    /// the same parser.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result> RemoveAllRelayV1Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        var header = new UIMP10Header<COMMAND_CODE_NRF>(new(this.OverrideSourceCode), new(this.OverrideDestType.GetValueOrDefault(DEST_CODE.NRF)), COMMAND_CODE_NRF.RemoveAllReleys);
        var pipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>, RemoveAllPeripheralsParser10>(new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(header), default);

        return new DeviceOperation(this.Device).ExecuteAsync(
            PrepareCommand.FromStruct(this.Device, header),
            pipeline,
            argument,
            cancellationToken
        );
    }

    /// <summary>
    /// Unlike the header-only commands, this one sends a header plus the caller's CMD_NRF_ID_MODE
    /// payload as one composite struct.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result> ModeChangedV1Async(CommandArguments<CMD_NRF_ID_MODE> argument, CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        var command = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_NRF>, CMD_NRF_ID_MODE>(
            new UIMP10Header<COMMAND_CODE_NRF>(new(this.OverrideSourceCode), new(this.OverrideDestType.GetValueOrDefault(DEST_CODE.NRF)), COMMAND_CODE_NRF.SetMode),
            argument.Input);
        // EnsureDataParser receives the same payload that was sent, while the prepass takes the
        // composite's header, so both halves of the request are available when the reply is read.
        var pipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>, EnsureDataParser<CMD_NRF_ID_MODE, byte>>(
            new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(command.Header),
            new EnsureDataParser<CMD_NRF_ID_MODE, byte>(command.Payload));

        return new DeviceOperation(this.Device).ExecuteAsync(
            PrepareCommand.FromStruct(this.Device, command),
            pipeline,
            argument,
            cancellationToken
        );
    }

    /// <summary>
    /// Event-style request: SetEventV1 carries EVENT_ID.SET_TRAINING_MODE with TRG.TRIGGERED, and
    /// its destination defaults to LOCAL rather than NRF.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result> SosButtonTrainingV1Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        SetEventV1<TRG> request = new(new(this.OverrideSourceCode), new(this.OverrideDestType.GetValueOrDefault(DEST_CODE.LOCAL)), EVENT_ID.SET_TRAINING_MODE, TRG.TRIGGERED);
        // The event-id prepass wraps a header prepass over the request header together with the
        // request's EventId, so both are available when the reply is matched.
        var pipeline = new DeserializationPipeline<UIMP10EventIdPrepass, SosButtonTrainingStartParser10>(
            new UIMP10EventIdPrepass(new UIMP10HeaderPrepass<COMMAND_CODE_UIMP>(request.Header), request.EventId),
            default);

        return new DeviceOperation(this.Device).ExecuteAsync(
            PrepareCommand.FromStruct(this.Device, request),
            pipeline,
            argument,
            cancellationToken
        );
    }

    /// <summary>
    /// The destination is fixed to NRF and ignores OverrideDestType; only the source code can be
    /// overridden.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private ValueTask<Result> ResetNRFSettingsV1Async(CommandArguments<ResetSettingsData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        var data = argument.Input;

        // IncludeHardware selects the event: true sends SET_ALL_SETTINGS_TO_DEFAULT, and false
        // sends SET_SETTINGS_TO_DEFAULT.
        SetEventV1<TRG> request = new(new(this.OverrideSourceCode), new(DEST_CODE.NRF), data.IncludeHardware ? EVENT_ID.SET_ALL_SETTINGS_TO_DEFAULT : EVENT_ID.SET_SETTINGS_TO_DEFAULT, TRG.TRIGGERED);
        var pipeline = new DeserializationPipeline<UIMP10EventIdPrepass, ResetSettingsParser>(
            new UIMP10EventIdPrepass(new UIMP10HeaderPrepass<COMMAND_CODE_UIMP>(request.Header), request.EventId),
            default);

        return new DeviceOperation(this.Device).ExecuteAsync(
            PrepareCommand.FromStruct(this.Device, request),
            pipeline,
            argument,
            cancellationToken
        );
    }

    /// <summary>
    /// Same as ResetNRFSettingsV1Async, but the destination is fixed to LOCAL, again regardless of
    /// OverrideDestType.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private ValueTask<Result> ResetSTMSettingsV1Async(CommandArguments<ResetSettingsData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        var data = argument.Input;

        // For example, IncludeHardware false sends SET_SETTINGS_TO_DEFAULT to LOCAL.
        SetEventV1<TRG> request = new(new(this.OverrideSourceCode), new(DEST_CODE.LOCAL), data.IncludeHardware ? EVENT_ID.SET_ALL_SETTINGS_TO_DEFAULT : EVENT_ID.SET_SETTINGS_TO_DEFAULT, TRG.TRIGGERED);
        var pipeline = new DeserializationPipeline<UIMP10EventIdPrepass, ResetSettingsParser>(
            new UIMP10EventIdPrepass(new UIMP10HeaderPrepass<COMMAND_CODE_UIMP>(request.Header), request.EventId),
            default);

        return new DeviceOperation(this.Device).ExecuteAsync(
            PrepareCommand.FromStruct(this.Device, request),
            pipeline,
            argument,
            cancellationToken
        );
    }

    /// <summary>
    /// Sends the Reboot command code with a destination that defaults to NRF; the RebootData input
    /// is not read here and is only passed through as the argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result> StmResetV1Async(CommandArguments<RebootData> argument, CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        var header = new UIMP10Header<COMMAND_CODE_NRF>(new(this.OverrideSourceCode), new(this.OverrideDestType.GetValueOrDefault(DEST_CODE.NRF)), COMMAND_CODE_NRF.Reboot);
        // The pipeline has only the header prepass and no payload parser, so the reply is checked
        // only against the sent header.
        var pipeline = new DeserializationPipeline<UIMP10HeaderPrepass<COMMAND_CODE_NRF>>(new UIMP10HeaderPrepass<COMMAND_CODE_NRF>(header));

        return new DeviceOperation(this.Device).ExecuteAsync(
            PrepareCommand.FromStruct(this.Device, header),
            pipeline,
            argument,
            cancellationToken
        );
    }

    /// <summary>
    /// Performs no device traffic; after the cancellation check it always returns a NotSupported
    /// result.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result> AutostartLearningV1Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        return ValueTask.FromResult(Result.NotSupported("Autostart key reading is not supported by this device"));
    }

    /// <summary>
    /// Event-style training request using TRAIN_USER_DISTURBANCE_BUTTON, with the destination
    /// defaulting to LOCAL.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ValueTask<Result> UserWarningButtonTrainingV1Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        SetEventV1<TRG> request = new(new(this.OverrideSourceCode), new(this.OverrideDestType.GetValueOrDefault(DEST_CODE.LOCAL)), EVENT_ID.TRAIN_USER_DISTURBANCE_BUTTON, TRG.TRIGGERED);
        var pipeline = new DeserializationPipeline<UIMP10EventIdPrepass, UserWarningButtonTrainingParser>(
            new UIMP10EventIdPrepass(new UIMP10HeaderPrepass<COMMAND_CODE_UIMP>(request.Header), request.EventId),
            default);

        return new DeviceOperation(this.Device).ExecuteAsync(
            PrepareCommand.FromStruct(this.Device, request),
            pipeline,
            argument,
            cancellationToken
        );
    }

    /// <summary>
    /// Uses the V2 protocol: a SetStatusV2 request in the SYSTEM group with SET_BOOTLOADER_MODE
    /// triggered; the JumpToBootloaderData input is not read here.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private ValueTask<Result> JumpToBootloaderV2(CommandArguments<JumpToBootloaderData> argument, CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) return ValueTask.FromResult(Result.Cancelled(cancellationToken));

        SetStatusV2<CMD_BOOT_ID, TRG> request = new(new(this.OverrideSourceCode), new(this.OverrideDestType.GetValueOrDefault(DEST_CODE.LOCAL)), CMD_GROUP_ID.SYSTEM, CMD_BOOT_ID.SET_BOOTLOADER_MODE, TRG.TRIGGERED);
        // The UIMP20 header prepass is keyed on CMD_BOOT_ID to match the V2 request header, and
        // the parser gets no seed data.
        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_BOOT_ID>, JumpToBootloaderParser20>(
            new UIMP20HeaderPrepass<CMD_BOOT_ID>(request.Header),
            default);

        return new DeviceOperation(this.Device).ExecuteAsync(
            PrepareCommand.FromStruct(this.Device, request),
            pipeline,
            argument,
            cancellationToken
        );
    }
}
