/*
 * Reads firmware, status and identity information from a device and reads or writes its settings,
 * all returning Result values. Some methods only route: on whether the low-level device is
 * wireless, or on whether the NRF device type is Platform X. Most readers follow one path: build a
 * V2 request header, build a DeserializationPipeline whose prepass gets that same header,
 * serialize the header with PrepareCommand.FromStruct, then send and decode through a
 * DeviceOperation bound to Device. Setting reads and writes instead hand the request to UIMP
 * command objects, passing OverrideSourceCode in GenericCommandParameters. Every method that
 * builds or sends a request first returns a cancelled Result if the token is already cancelled.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using IglaLib;
using System;
using System.Threading;
using System.Threading.Tasks;
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal partial class IglaSession
{
    /// <summary>
    /// Routes on the link type of the low-level device. The wireless variant is called without the
    /// CommandArguments, so the caller's arguments only reach the wired path.
    /// </summary>
    private async ValueTask<Result<FirmwareNumericVersion>> GetNRFVersionV2Async(CommandArguments argument, CancellationToken cancellationToken) {
        if(Device.LowLevelDevice.IsWirelessDevice()) {
            return await GetNrfVersionV2WirelessAsync(cancellationToken);
        } else {
            return await GetNrfVersionV2WiredAsync(argument, cancellationToken);
        }
    }

    /// <summary>
    /// Same wired or wireless split as the NRF version read. Here the result is a revision date
    /// rather than a numeric version.
    /// </summary>
    private async ValueTask<Result<DateTime>> GetNrfRevisionV2Async(CommandArguments argument, CancellationToken cancellationToken) {
        if(Device.LowLevelDevice.IsWirelessDevice()) {
            return await GetNrfRevisionV2WirelessAsync(cancellationToken);
        } else {
            return await GetNrfRevisionV2WiredAsync(argument, cancellationToken);
        }
    }

    /// <summary>
    /// Both branches return SystemInfoStatus, so callers don't see which one ran. Platform X
    /// devices use the SystemInfo UIMP command, and all other devices use the raw GetStatus frame.
    /// </summary>
    private async ValueTask<Result<SystemInfoStatus>> GetStmStateV2Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if (Device.NRFDeviceType.IsPlatformXDevice())
        {
            return await GetStmStateV21Async(argument, cancellationToken);
        }
        else
        {
            return await GetStmStateV20Async(argument, cancellationToken);
        }
    }

    /// <summary>
    /// This is the status read for devices that are not Platform X. It sends a GetStatus frame in
    /// the work group and parses the reply with GetSTMStateParser10.
    /// </summary>
    private async ValueTask<Result<SystemInfoStatus>> GetStmStateV20Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        // Returning here means no frame is built or sent after cancellation has already been
        // requested. Cancellation during the exchange is left to ExecuteAsync, which receives the
        // same token.
        if(cancellationToken.IsCancellationRequested) {
            return Result.Cancelled<SystemInfoStatus>(cancellationToken);
        }

        // The source code comes from OverrideSourceCode. The destination falls back to the panel
        // RTU when OverrideDestType is null.
        var getStatusHeader = new GetStatusV2<CMD_BOOT_ID>(
            new SourcePart(this.OverrideSourceCode),
            new DestinationPart(this.OverrideDestType ?? DEST_CODE_T.DEST_CODE_PANEL_RTU),
            CMD_GROUP_ID_T.CMD_GROUP_ID_WORK,
            CMD_BOOT_ID_T.CMD_BOOT_ID_GET_STATUS);

        // The prepass is built from the exact header being sent, so the reply is checked against
        // this request's header. The parser argument is passed as default.
        DeserializationPipeline<UIMP20HeaderPrepass<CMD_BOOT_ID>, GetSTMStateParser10,
            SystemInfoStatus>
            responseParser = new(new UIMP20HeaderPrepass<CMD_BOOT_ID>(getStatusHeader.Header), default);

        var deviceOperation = new DeviceOperation<SystemInfoStatus>(this.Device);
        // Serializes the header struct into the bytes DeviceOperation sends to Device. The header
        // must be complete before this call, because later changes are not part of the data.
        var data = PrepareCommand.FromStruct(Device, getStatusHeader);

        // The DeviceOperation result is returned as is, so send and parse failures come back to
        // the caller as a Result rather than an exception.
        var paramReadResult = await deviceOperation.ExecuteAsync(data, responseParser, argument, cancellationToken);

        return paramReadResult;
    }

    private async ValueTask<Result<SystemInfoStatus>> GetStmStateV21Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) {
            return Result.Cancelled<SystemInfoStatus>(cancellationToken);
        }

        var systemInfo = new SystemInfoUIMPCommand(this.Device);

        // Unlike the other readers, source and destination are fixed to PC and panel RTU here.
        // OverrideSourceCode and OverrideDestType have no effect on this path.
        var productionSourceCode = new SourcePart(SOURCE_CODE_T.SOURCE_CODE_PC);
        var panelRtuDestCode = new DestinationPart(DEST_CODE_T.DEST_CODE_PANEL_RTU);

        // SessionParameters pairs the fixed source and destination. It is the only addressing
        // information handed to SystemInfoUIMPCommand.
        var sessionParameters = new SessionParameters(productionSourceCode, panelRtuDestCode);
        var systemInfoResponse = await systemInfo.ExecuteAsync(argument, sessionParameters, cancellationToken);

        return systemInfoResponse;
    }

    /// <summary>
    /// Reads the PARAM_ID_FIRMWARE_DEVICE_OLD parameter and decodes its payload into a
    /// FirmwareNumericVersion.
    /// </summary>
    private async ValueTask<Result<FirmwareNumericVersion>> GetStmVersionV2Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) {
            return Result.Cancelled<FirmwareNumericVersion>(cancellationToken);
        }

        // Uses the same addressing rule as the status read: source from OverrideSourceCode,
        // destination defaulting to the panel RTU when no override is set.
        var getParamHeader = new GetParamV2(
            new SourcePart(this.OverrideSourceCode),
            new DestinationPart(this.OverrideDestType ?? DEST_CODE_T.DEST_CODE_PANEL_RTU),
            PARAM_ID_T.PARAM_ID_FIRMWARE_DEVICE_OLD);

        // The prepass type argument is PARAM_ID here, matching the GetParamV2 header, where the
        // status read uses CMD_BOOT_ID. GetSetParamParser wraps FirmwareNumericVersionParser,
        // which decodes the value part of the reply, and is constructed with a default argument.
        DeserializationPipeline<UIMP20HeaderPrepass<PARAM_ID>, GetSetParamParser<FirmwareNumericVersion, FirmwareNumericVersionParser>,
            FirmwareNumericVersion>
            responseParser = new(new UIMP20HeaderPrepass<PARAM_ID>(getParamHeader.Header),
                new GetSetParamParser<FirmwareNumericVersion, FirmwareNumericVersionParser>(default
                     
                ));

        var deviceOperation = new DeviceOperation<FirmwareNumericVersion>(this.Device);
        var data = PrepareCommand.FromStruct(Device, getParamHeader);

        Result<FirmwareNumericVersion> paramReadResult = await deviceOperation.ExecuteAsync(data, responseParser, argument, cancellationToken);

        return paramReadResult;
    }

    /// <summary>
    /// Reads the PARAM_ID_FIRMWARE_DEVICE_REVISION_OLD parameter and decodes it into a DateTime
    /// with STMFirmwareDateVersionParser.
    /// </summary>
    private async ValueTask<Result<DateTime>> GetStmRevisionV2Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) {
            return Result.Cancelled<DateTime>(cancellationToken);
        }

        var getParamHeader = new GetParamV2(
            new SourcePart(this.OverrideSourceCode),
            new DestinationPart(this.OverrideDestType ?? DEST_CODE_T.DEST_CODE_PANEL_RTU),
            PARAM_ID_T.PARAM_ID_FIRMWARE_DEVICE_REVISION_OLD);

        // The three type arguments must agree: the parser's output type DateTime is also the
        // pipeline's result type and the DeviceOperation's type.
        DeserializationPipeline<UIMP20HeaderPrepass<PARAM_ID>, GetSetParamParser<DateTime, STMFirmwareDateVersionParser>, DateTime>
            responseParser = new(new UIMP20HeaderPrepass<PARAM_ID>(getParamHeader.Header), new GetSetParamParser<DateTime, STMFirmwareDateVersionParser>(default
            
            ));

        var deviceOperation = new DeviceOperation<DateTime>(this.Device);
        var data = PrepareCommand.FromStruct(Device, getParamHeader);

        Result<DateTime> paramReadResult = await deviceOperation.ExecuteAsync(data, responseParser, argument, cancellationToken);

        return paramReadResult;
    }

    /// <summary>
    /// Reads the PARAM_ID_FIRMWARE_DEVICE_DESCRIPTION_OLD parameter as text, decoded by
    /// AsciiStringParser.
    /// </summary>
    private async ValueTask<Result<string>> GetDescriptorNameV2Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) {
            return Result.Cancelled<string>(cancellationToken);
        }

        var getParamHeader = new GetParamV2(
            new SourcePart(this.OverrideSourceCode),
            new DestinationPart(this.OverrideDestType ?? DEST_CODE_T.DEST_CODE_PANEL_RTU),
            PARAM_ID_T.PARAM_ID_FIRMWARE_DEVICE_DESCRIPTION_OLD);

        DeserializationPipeline<UIMP20HeaderPrepass<PARAM_ID>, GetSetParamParser<string, AsciiStringParser>, string>
            responseParser = new(new UIMP20HeaderPrepass<PARAM_ID>(getParamHeader.Header), new GetSetParamParser<string, AsciiStringParser>(default));

        var deviceOperation = new DeviceOperation<string>(this.Device);
        var data = PrepareCommand.FromStruct(Device, getParamHeader);

        var paramReadResult = await deviceOperation.ExecuteAsync(data, responseParser, argument, cancellationToken);

        return paramReadResult;
    }

    /// <summary>
    /// Same ASCII string read as the descriptor name, but for PARAM_ID_PRODUCTION_NAME.
    /// </summary>
    private async ValueTask<Result<string>> GetManufactoryInfoV2Async(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) {
            return Result.Cancelled<string>(cancellationToken);
        }

        var getParamHeader = new GetParamV2(
            new SourcePart(this.OverrideSourceCode),
            new DestinationPart(this.OverrideDestType ?? DEST_CODE_T.DEST_CODE_PANEL_RTU),
            PARAM_ID_T.PARAM_ID_PRODUCTION_NAME);

        DeserializationPipeline<UIMP20HeaderPrepass<PARAM_ID>, GetSetParamParser<string, AsciiStringParser>, string>
            responseParser = new(new UIMP20HeaderPrepass<PARAM_ID>(getParamHeader.Header), new GetSetParamParser<string, AsciiStringParser>(default));

        var deviceOperation = new DeviceOperation<string>(this.Device);
        var data = PrepareCommand.FromStruct(Device, getParamHeader);

        var paramReadResult = await deviceOperation.ExecuteAsync(data, responseParser, argument, cancellationToken);

        return paramReadResult;
    }

    /// <summary>
    /// Same ASCII string read, for PARAM_ID_SERIAL_NUMBER, with the same source and destination
    /// override rules.
    /// </summary>
    private async ValueTask<Result<string>> GetSerialNumberV2GenericAsync(CommandArguments argument,
        CancellationToken cancellationToken)
    {
        if(cancellationToken.IsCancellationRequested) {
            return Result.Cancelled<string>(cancellationToken);
        }

        var getParamHeader = new GetParamV2(
            new SourcePart(this.OverrideSourceCode),
            new DestinationPart(this.OverrideDestType ?? DEST_CODE_T.DEST_CODE_PANEL_RTU),
            PARAM_ID_T.PARAM_ID_SERIAL_NUMBER);

        DeserializationPipeline<UIMP20HeaderPrepass<PARAM_ID>, GetSetParamParser<string, AsciiStringParser>, string>
            responseParser = new(new UIMP20HeaderPrepass<PARAM_ID>(getParamHeader.Header), new GetSetParamParser<string, AsciiStringParser>(default
            
            ));

        var deviceOperation = new DeviceOperation<string>(this.Device);
        var data = PrepareCommand.FromStruct(Device, getParamHeader);

        var paramReadResult = await deviceOperation.ExecuteAsync(data, responseParser, argument, cancellationToken);

        return paramReadResult;
    }

    /// <summary>
    /// Public entry for untyped setting reads; the work is done by SettingReadUIMPCommand. Only
    /// OverrideSourceCode is forwarded through GenericCommandParameters, so OverrideDestType is not
    /// applied on this path.
    /// </summary>
    public async ValueTask<Result<SettingReadResponse>> GetParamV2Async(SettingReadRequest request, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<SettingReadResponse>(cancellationToken);
        }

        // The command gets its source code from this object, so changing OverrideSourceCode before
        // the call changes how the request is addressed.
        var withExtra = new GenericCommandParameters(OverrideSourceCode);

        var command = new SettingReadUIMPCommand(Device);

        var result = await command.ExecuteAsync(request, withExtra, cancellationToken);

        return result;
    }

    /// <summary>
    /// Typed variant of the setting read. T flows from the request through
    /// SettingReadUIMPCommand&lt;T&gt; into the response type.
    /// </summary>
    public async ValueTask<Result<SettingReadResponse<T>>> GetParamV2Async<T>(SettingReadRequest<T> request, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<SettingReadResponse<T>>(cancellationToken);
        }

        var withExtra = new GenericCommandParameters(OverrideSourceCode);

        var command = new SettingReadUIMPCommand<T>(Device);

        var result = await command.ExecuteAsync(request, withExtra, cancellationToken);

        return result;
    }

    /// <summary>
    /// Untyped setting write, addressed like the reads: only OverrideSourceCode is passed, through
    /// GenericCommandParameters.
    /// </summary>
    private async ValueTask<Result<SettingWriteResponse>> SetParamV2Async(SettingWriteRequest request, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<SettingWriteResponse>(cancellationToken);
        }

        var withExtra = new GenericCommandParameters(OverrideSourceCode);

        var command = new SettingWriteUIMPCommand(Device);

        var result = await command.ExecuteAsync(request, withExtra, cancellationToken);

        return result;
    }

    /// <summary>
    /// The struct constraint on T applies to writes only; the typed read has no such constraint.
    /// </summary>
    private async ValueTask<Result<SettingWriteResponse<T>>> SetParamV2Async<T>(SettingWriteRequest<T> request, CancellationToken cancellationToken)
        where T : struct
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled<SettingWriteResponse<T>>(cancellationToken);
        }

        var withExtra = new GenericCommandParameters(OverrideSourceCode);

        var command = new SettingWriteUIMPCommand<T>(Device);

        // The write result, including any failure the command reports, is returned unchanged.
        var result = await command.ExecuteAsync(request, withExtra, cancellationToken);

        return result;
    }
}
