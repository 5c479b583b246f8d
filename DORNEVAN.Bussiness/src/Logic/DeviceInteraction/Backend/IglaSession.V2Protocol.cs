using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Pipelines;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal partial class IglaSession
{
    /// <summary>
    /// Performs an SOS button training command (V2).
    /// Sends command and waits for each of two responses separately.
    /// First, a confirmation that the command has been received.
    /// Second, the actual execution status result with data.
    /// This version returns no data.
    /// </summary>
    /// <param name="argument">Command execution arguments containing input parameters and configuration.</param>
    /// <param name="cancellationToken">Token for canceling the training operation.</param>
    /// <returns>A <see cref="ValueTask{TResult}"/> containing the asynchronous execution result.</returns>
    private ValueTask<Result> SosButtonTrainingV2Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // When no destination override is set, the command goes to the STM. The source part always
        // comes from OverrideSourceCode.
        var header = new RunCommandV2<CMD_STM_ID, CMD_STATUS>(
            new SourcePart(OverrideSourceCode),
            new DestinationPart(OverrideDestType ?? CONF_DEST.STM),
            idGroup: CMD_GROUP_ID.CMD_GR_STM,
            id: CMD_STM_ID.CMD_SOS_BUTTON_START,
            content: CMD_STATUS.CMD_STATUS_REQUEST
        );

        // The prepass is built from the request header, which ties this pipeline to this one
        // command. A new pipeline is needed for each request.
        var deserializationPipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>,
            SosButtonTrainingStartParser20>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in header.Header),
            new SosButtonTrainingStartParser20()
            );
        // A new operation object is created on every call. Nothing in this method keeps state
        // between requests.
        var deviceState = new DeviceOperation(Device);
        var deviceData = PrepareCommand.FromStruct(Device, in header);
        // DeviceOperation sends and awaits the reply in one call. The summary's two responses, a
        // receipt and then a status, are handled inside it.
        return deviceState.ExecuteAsync(deviceData, deserializationPipeline, argument, cancellationToken);
    }

    /// <summary>
    /// Resets STM settings using V2 protocol.
    /// </summary>
    /// <param name="argument">Command execution arguments with ResetSettingsData input.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>Command execution result that completes when the STM receives the command and reboots.</returns>
    private async ValueTask<Result> ResetSTMSettingsV2Async(CommandArguments<ResetSettingsData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        var input = argument.Input;
        // IncludeHardware selects CMD_ID_PARAMS_ALL. Otherwise only CMD_ID_PARAMS_FW is reset.
        var hardwareFlag = input.IncludeHardware ? CMD_ID_PARAM_RES.CMD_ID_PARAMS_ALL : CMD_ID_PARAM_RES.CMD_ID_PARAMS_FW;

        var header = new RunCommandV2<CMD_STM_ID, CommandStatusWithData<CMD_ID_PARAM_RES>>(
            new SourcePart(OverrideSourceCode),
            new DestinationPart(OverrideDestType ?? CONF_DEST.STM),
            idGroup: CMD_GROUP_ID.CMD_GR_STM,
            id: CMD_STM_ID.CMD_RESET_STM_SETTINGS,
            content: new CommandStatusWithData<CMD_ID_PARAM_RES>(CMD_STATUS.CMD_STATUS_REQUEST, hardwareFlag)
        );

        var deserializationPipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_STM_ID>,
            ByteMappedParser<CMD_STATUS>,
            CMD_STATUS>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in header.Header),
            new ByteMappedParser<CMD_STATUS>()
        );

        // Step 1: Send the command and wait for confirmation that device received it
        var deviceState = new DeviceSendOperation(Device);
        // The receive operation gets the same pipeline, whose prepass holds this request's header.
        // The response is read separately, only after the send has succeeded.
        var deviceReceiveOperation = new ResetSTMSettingsResponseOperation(Device, deserializationPipeline);
        var deviceData = PrepareCommand.FromStruct(Device, in header);
        var sendResult = await deviceState.ExecuteAsync(deviceData, argument, cancellationToken);

        // A failed send returns before any response is awaited. The send's own exception is kept
        // as the inner exception, so the cause is not lost.
        if (!sendResult)
        {
            return new InvalidOperationException("Packet lost while sending data to device", sendResult.Exception);
        }

        // Step 2: Wait for the processing response
        return await deviceReceiveOperation.ExecuteAsync(cancellationToken);
    }

    /// <summary>
    /// Resets NRF settings using V2 protocol.
    /// </summary>
    /// <param name="argument">Command execution arguments.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>Command execution result.</returns>
    private ValueTask<Result> ResetNRFSettingsV2Async(CommandArguments<ResetSettingsData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        var input = argument.Input;
        // This uses the same IncludeHardware rule as the STM reset, but the command goes to the
        // NRF group, and the NRF destination is the default.
        var hardwareFlag = input.IncludeHardware ? CMD_ID_PARAM_RES.CMD_ID_PARAMS_ALL : CMD_ID_PARAM_RES.CMD_ID_PARAMS_FW;

        var header = new RunCommandV2<CMD_NRF_ID, CommandStatusWithData<CMD_ID_PARAM_RES>>(
            new SourcePart(OverrideSourceCode),
            new DestinationPart(OverrideDestType ?? CONF_DEST.NRF),
            idGroup: CMD_GROUP_ID.CMD_GR_NRF,
            id: CMD_NRF_ID.CMD_RESET_NRF_SETTINGS,
            content: new CommandStatusWithData<CMD_ID_PARAM_RES>(CMD_STATUS.CMD_STATUS_REQUEST, hardwareFlag)
        );

        // Unlike the STM reset, this uses a single DeviceOperation with a dedicated parser instead
        // of a separate send and receive.
        var deserializationPipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_NRF_ID>,
            ResetNRFSettingsParser20>(
            new UIMP20HeaderPrepass<CMD_NRF_ID>(in header.Header),
            new ResetNRFSettingsParser20()
        );

        var deviceState = new DeviceOperation(Device);
        var deviceData = PrepareCommand.FromStruct(Device, in header);
        return deviceState.ExecuteAsync(deviceData, deserializationPipeline, argument, cancellationToken);
    }

    /// <summary>
    /// Performs an STM device reset using V2 protocol.
    /// </summary>
    /// <param name="argument">Command execution arguments.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>Command execution result.</returns>
    public ValueTask<Result> StmResetV2Async(CommandArguments<RebootData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        var deviceType = Device.NRFDeviceType;
        // The version is read once, so every branch below compares against the same value even if
        // the property changes while this runs.
        var deviceStmVersion = Device.STMVersionProperty.Value;

        // The version checks run from newest to oldest, and the first match wins. Because each
        // test is ">=", moving the (2, 0) or (1, 0) check above (2, 1) would catch newer firmware
        // and send it down the older path. For example, STM 2.1 goes to PlatformXStmResetV2Async,
        // 2.0 goes to MiniPlatformXStmResetV2Async and 1.5 goes to DotnetReflashStmResetV2Async.
        if (deviceType.IsPlatformXDevice() && deviceStmVersion >= (2, 1))
        {
            return PlatformXStmResetV2Async(argument, cancellationToken);
        }

        if (deviceType.IsPlatformXDevice() && deviceStmVersion >= (2, 0))
        {
            return MiniPlatformXStmResetV2Async(argument, cancellationToken);
        }

        // A platform X device below (1, 0) matches none of the checks above. It falls through to
        // the Igla M family test and otherwise ends as NotSupported.
        if (deviceType.IsPlatformXDevice() && deviceStmVersion >= (1, 0))
        {
            return DotnetReflashStmResetV2Async(argument, cancellationToken);
        }

        // This is reached only when no platform X version check matched. A device is accepted
        // either by its family descriptor or by being exactly IGLA_M.
        if (deviceType.IsIglaMFamilyDescriptor() || deviceType.IsDeviceType(DEVICE.IGLA_M))
        {
            return IglaMFamilyStmResetV2Async(argument, cancellationToken);
        }

        // NotSupported is wrapped with ValueTask.FromResult because this method is not async and
        // every branch must return a ValueTask.
        return ValueTask.FromResult(Result.NotSupported("StmReset command is not supported by this device"));
    }

    /// <summary>
    /// Performs a STM platformX device reset using V2 protocol.
    /// </summary>
    /// <param name="argument">Command execution arguments.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>Command execution result.</returns>
    private ValueTask<Result> PlatformXStmResetV2Async(CommandArguments<RebootData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // This path ignores OverrideSourceCode and OverrideDestType and always addresses the STM
        // as the host application. Setting an override does not redirect this reset.
        var session = new SessionParameters(
            new SourcePart(CONF_HOST.HOST_APP),
            new DestinationPart(CONF_DEST.STM)
        );
        var deviceType = Device.NRFDeviceType;
        // The second argument is true only when the device type reports IsIglaXDevice.
        var command = new RebootUIMPCommand(Device, deviceType.IsIglaXDevice());
        return command.ExecuteAsync(argument, session, cancellationToken);
    }

    /// <summary>
    /// Performs a STM minimal platformX device reset using V2 protocol.
    /// </summary>
    /// <param name="argument">Command execution arguments.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>Command execution result.</returns>
    private ValueTask<Result> MiniPlatformXStmResetV2Async(CommandArguments<RebootData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // Mini platform X uses the same STM_RESET request and STMResetParser20 as the Igla M
        // family path, including the override handling.
        var header = new RunCommandV2<CMD_STM_ID, CMD_STATUS>(
            new SourcePart(OverrideSourceCode),
            new DestinationPart(OverrideDestType ?? CONF_DEST.STM),
            idGroup: CMD_GROUP_ID.CMD_GR_STM,
            id: CMD_STM_ID.CMD_STM_RESET,
            content: CMD_STATUS.CMD_STATUS_REQUEST
        );
        var deserializationPipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_STM_ID>,
            STMResetParser20>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in header.Header),
            new STMResetParser20()
        );

        var deviceState = new DeviceOperation(Device);
        var deviceData = PrepareCommand.FromStruct(Device, in header);
        return deviceState.ExecuteAsync(deviceData, deserializationPipeline, argument, cancellationToken);
    }

    /// <summary>
    /// Performs a .Net Reflash platformX device device reset using V2 protocol.
    /// </summary>
    /// <param name="argument">Command execution arguments.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>Command execution result.</returns>
    private ValueTask<Result> DotnetReflashStmResetV2Async(CommandArguments<RebootData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // This builds the same RebootUIMPCommand with the same fixed HOST_APP to STM session as
        // the platform X (2, 1) path, so overrides do not apply here either.
        var session = new SessionParameters(
            new SourcePart(CONF_HOST.HOST_APP),
            new DestinationPart(CONF_DEST.STM)
        );
        var deviceType = Device.NRFDeviceType;
        var command = new RebootUIMPCommand(Device, deviceType.IsIglaXDevice());
        return command.ExecuteAsync(argument, session, cancellationToken);
    }

    /// <summary>
    /// Performs a STM Igla M and device familie device reset using V2 protocol.
    /// </summary>
    /// <param name="argument">Command execution arguments.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>Command execution result.</returns>
    private ValueTask<Result> IglaMFamilyStmResetV2Async(CommandArguments<RebootData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        var header = new RunCommandV2<CMD_STM_ID, CMD_STATUS>(
            new SourcePart(OverrideSourceCode),
            new DestinationPart(OverrideDestType ?? CONF_DEST.STM),
            idGroup: CMD_GROUP_ID.CMD_GR_STM,
            id: CMD_STM_ID.CMD_STM_RESET,
            content: CMD_STATUS.CMD_STATUS_REQUEST
        );
        var deserializationPipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_STM_ID>,
            STMResetParser20>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in header.Header),
            new STMResetParser20()
        );

        var deviceState = new DeviceOperation(Device);
        var deviceData = PrepareCommand.FromStruct(Device, in header);
        return deviceState.ExecuteAsync(deviceData, deserializationPipeline, argument, cancellationToken);
    }

    /// <summary>
    /// Executes auto start learning command (V2).
    /// </summary>
    public async ValueTask<Result> AutostartLearningV2Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            // Cancellation here returns an OperationCanceledException as the result rather than
            // Result.Cancelled, unlike the non-async methods in this file.
            return new OperationCanceledException(cancellationToken);
        }
        // Only the autostart and alternative-service methods reconnect before sending. The other
        // commands in this file go straight to the device as it stands.
        var isConnected = await ReconnectAsync(false, cancellationToken);
        if (!isConnected)
        {
            return new InvalidOperationException("Device is not connected");
        }

        var overrideSource = OverrideSourceCode;
        var overrideDestType = OverrideDestType ?? CONF_DEST.STM;

        var header = new RunCommandV2<CMD_STM_ID, CMD_STM_ID_BTNS>(
            new SourcePart(overrideSource),
            new DestinationPart(overrideDestType),
            idGroup: CMD_GROUP_ID.CMD_GR_STM,
            id: CMD_STM_ID.CMD_WAIT_EVENTS,
            content: CMD_STM_ID_BTNS.CMD_STM_ID_BTNS_START
        );

        // The reply is mapped byte-for-byte to CMD_STM_ID_BTNS, the same enum that was sent as the
        // request content.
        var deserializationPipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_STM_ID>,
            ByteMappedParser<CMD_STM_ID_BTNS>,
            CMD_STM_ID_BTNS>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in header.Header),
            new ByteMappedParser<CMD_STM_ID_BTNS>()
        );

        var deviceState = new DeviceSendOperation(Device);
        // SendCommandHandlingResponsesOperation owns the waiting after a successful send. Both
        // phases observe the same cancellation token.
        var deviceReceiveOperation = new SendCommandHandlingResponsesOperation(Device, deserializationPipeline);
        var deviceData = PrepareCommand.FromStruct(Device, in header);
        // A cancelled token or a dropped connection between the reconnect and this call surfaces
        // through sendResult, not through the earlier checks.
        var sendResult = await deviceState.ExecuteAsync(deviceData, argument, cancellationToken);

        if (!sendResult)
        {
            return new InvalidOperationException("Packet lost while sending data to device", sendResult.Exception);
        }

        return await deviceReceiveOperation.ExecuteAsync(cancellationToken);
    }

    /// <summary>
    /// Performs a user warning button training command (V2).
    /// Sends command and waits for each of two responses separately.
    /// First, a confirmation that the command has been received.
    /// Second, the actual execution status result with data.
    /// This version returns no data.
    /// </summary>
    /// <param name="argument">Command execution arguments containing input parameters and configuration.</param>
    /// <param name="cancellationToken">Token for canceling the training operation.</param>
    /// <returns>A <see cref="ValueTask{TResult}"/> containing the asynchronous execution result.</returns>
    public ValueTask<Result> UserWarningButtonTrainingV2Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        var overrideSource = OverrideSourceCode;
        var overrideDestType = OverrideDestType ?? CONF_DEST.STM;

        // The user warning button is trained through CMD_START_SOS_TRAINING, which is a different
        // id from CMD_SOS_BUTTON_START used by SosButtonTrainingV2Async.
        var header = new RunCommandV2<CMD_STM_ID, CMD_STATUS>(
            new SourcePart(overrideSource),
            new DestinationPart(overrideDestType),
            idGroup: CMD_GROUP_ID.CMD_GR_STM,
            id: CMD_STM_ID.CMD_START_SOS_TRAINING,
            content: CMD_STATUS.CMD_STATUS_REQUEST
        );

        // The reply is mapped to CMD_ID_SOS_ALERT_SUCCESS_FAIL_PENDING_AND_TIMEOUT rather than
        // CMD_STATUS, so callers get the training outcome value itself.
        var deserializationPipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_STM_ID>,
            ByteMappedParser<
                CMD_ID_SOS_ALERT_SUCCESS_FAIL_PENDING_AND_TIMEOUT>,
            CMD_ID_SOS_ALERT_SUCCESS_FAIL_PENDING_AND_TIMEOUT>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in header.Header),
            new ByteMappedParser<
                CMD_ID_SOS_ALERT_SUCCESS_FAIL_PENDING_AND_TIMEOUT>()
        );
        var deviceState = new DeviceOperation(Device);
        var deviceData = PrepareCommand.FromStruct(Device, in header);
        return deviceState.ExecuteAsync(deviceData, deserializationPipeline, argument, cancellationToken);
    }

    /// <summary>
    /// Performs a user alternative-service button training device command (V2).
    /// For MiniC, the first button corresponds to the fire-suppression button (usually red).
    /// For PerimeterX and AlarmX, it corresponds to the button with the phone icon.
    /// </summary>
    /// <param name="argument">Command execution arguments containing input parameters and configuration.</param>
    /// <param name="cancellationToken">Token for canceling the training operation.</param>
    /// <returns>A <see cref="ValueTask{TResult}"/> containing the asynchronous execution result.</returns>
    public async ValueTask<Result> UserAlternativeServiceButtonTrainingV2Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }
        var isConnected = await ReconnectAsync(false, cancellationToken);
        if (!isConnected)
        {
            return new InvalidOperationException("Device is not connected");
        }

        var overrideSource = OverrideSourceCode;
        var overrideDestType = OverrideDestType ?? CONF_DEST.STM;

        // Training sends CMD_STATUS_REQUEST but expects the reply as a CMD_STM_ID_BTNS value, so
        // the request and response enums differ.
        var header = new RunCommandV2<CMD_STM_ID, CMD_STATUS>(
            new SourcePart(overrideSource),
            new DestinationPart(overrideDestType),
            idGroup: CMD_GROUP_ID.CMD_GR_STM,
            id: CMD_STM_ID.CMD_START_SERVICE_TRAINING,
            content: CMD_STATUS.CMD_STATUS_REQUEST
        );

        var deserializationPipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_STM_ID>,
            ByteMappedParser<CMD_STM_ID_BTNS>,
            CMD_STM_ID_BTNS
        >(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in header.Header),
            new ByteMappedParser<CMD_STM_ID_BTNS>()
        );

        var deviceState = new DeviceSendOperation(Device);
        var deviceReceiveOperation = new SendCommandHandlingResponsesOperation(Device, deserializationPipeline);
        var deviceData = PrepareCommand.FromStruct(Device, in header);
        var sendResult = await deviceState.ExecuteAsync(deviceData, argument, cancellationToken);

        if (!sendResult)
        {
            return new InvalidOperationException("Packet lost while sending data to device", sendResult.Exception);
        }

        return await deviceReceiveOperation.ExecuteAsync(cancellationToken);
    }

    /// <summary>
    /// Performs a user alternative-service button cleaning device command (V2).
    /// For MiniC, the first button corresponds to the fire-suppression button (usually red).
    /// For PerimeterX and AlarmX, it corresponds to the button with the phone icon.
    /// </summary>
    /// <param name="argument">Command execution arguments containing input parameters and configuration.</param>
    /// <param name="cancellationToken">Token for canceling the training operation.</param>
    /// <returns>A <see cref="ValueTask{TResult}"/> containing the asynchronous execution result.</returns>
    public async ValueTask<Result> UserAlternativeServiceButtonCleaningV2Async(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            // This is the only cancellation check with a message, but the result is still an
            // OperationCanceledException carrying the token.
            return new OperationCanceledException("Operation cancelled while processing response pipeline", cancellationToken);
        }
        var isConnected = await ReconnectAsync(false, cancellationToken);
        if (!isConnected)
        {
            return new InvalidOperationException("Device is not connected");
        }

        var overrideSource = OverrideSourceCode;
        var overrideDestType = OverrideDestType ?? CONF_DEST.STM;

        // Request to delete made training of user buttons for alternative service.
        // At the moment, we reset all buttons at once.
        var header = new RunCommandV2<CMD_STM_ID, CMD_STM_ID_BTNS>(
            new SourcePart(overrideSource),
            new DestinationPart(overrideDestType),
            idGroup: CMD_GROUP_ID.CMD_GR_STM,
            id: CMD_STM_ID.CMD_START_SERVICE_TRAINING,
            content: CMD_STM_ID_BTNS.CMD_STM_ID_BTN_NONE // All buttons!
        );

        // Cleaning reuses the CMD_START_SERVICE_TRAINING id. Only the content differs from
        // training: CMD_STM_ID_BTN_NONE instead of CMD_STATUS_REQUEST. Its reply is read as a
        // button id, the same as in training.
        var deserializationPipeline = new DeserializationPipeline<
            UIMP20HeaderPrepass<CMD_STM_ID>,
            ByteMappedParser<CMD_STM_ID_BTNS>,
            CMD_STM_ID_BTNS
        >(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in header.Header),
            new ByteMappedParser<CMD_STM_ID_BTNS>()
        );

        var deviceState = new DeviceSendOperation(Device);
        var deviceReceiveOperation = new SendCommandHandlingResponsesOperation(Device, deserializationPipeline);
        var deviceData = PrepareCommand.FromStruct(Device, in header);
        var sendResult = await deviceState.ExecuteAsync(deviceData, argument, cancellationToken);

        if (!sendResult)
        {
            return new InvalidOperationException("Packet lost while sending data to device", sendResult.Exception);
        }

        return await deviceReceiveOperation.ExecuteAsync(cancellationToken);
    }

    private static TimeSpan ReadDeviceInfoMicroPauseTimespan = TimeSpan.FromMilliseconds(10);

    /// <summary>
    /// Converts a span of bytes to a UTF-8 encoded string.
    /// </summary>
    /// <param name="bytes">The span of bytes to convert to a string.</param>
    /// <returns>A UTF-8 encoded string representation of the input bytes, or an empty string if the input is empty.</returns>
    internal static string BytesToString(ReadOnlySpan<byte> bytes)
    {
        // Empty input returns string.Empty without calling the decoder. Any invalid UTF-8 byte
        // sequences are decoded by Encoding.UTF8 as replacement characters rather than raising an
        // error.
        return bytes.Length <= 0 ? string.Empty : Encoding.UTF8.GetString(bytes);
    }
}
