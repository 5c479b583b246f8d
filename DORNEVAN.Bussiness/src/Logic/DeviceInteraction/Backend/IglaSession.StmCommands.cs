/*
 * Sends STM-group and file-write commands to the connected device and decodes its replies. Most
 * methods follow the same path. They build a command addressed from OverrideSourceCode to
 * OverrideDestType, or dcNRF52 when that is null. They create a deserialization pipeline whose
 * header prepass is built from that same command header, serialize the command with
 * PrepareCommand.FromStruct, and let a DeviceOperation send it and parse the reply. The version
 * and serial-number lookups try one route first and fall back to another. The file-packet call
 * sends bytes that are already serialized and reads the reply itself.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

partial class IglaSession
{
    /// <summary>
    /// Sends a reset with no payload and decodes the reply with STMResetParser20, so the reboot
    /// status in the argument is not put into the command.
    /// </summary>
    private async ValueTask<Result> CallStmResetV2(CommandArguments<RebootData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);

        var command = new RunCommandV2<CMD_STM_ID>(
            new SourcePart(OverrideSourceCode),
            new DestinationPart(OverrideDestType ?? DEST_CODE.dcNRF52),
            CMD_GROUP_ID.cgSTM,
            CMD_STM_ID.StmReset);

        // The prepass is given the header of the command built above, so request and decoding
        // share the same source, destination, group and command id.
        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, STMResetParser20>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in command.Header),
            default);

        var operation = new DeviceOperation(Device);

        var data = PrepareCommand.FromStruct(Device, in command);
        var result = await operation.ExecuteAsync(data, pipeline, argument, cancellationToken);
        return result;
    }

    /// <summary>
    /// Like the V2 reset, but it carries a BOOT_STATE payload and decodes the reply with
    /// STMResetParser21.
    /// </summary>
    private async ValueTask<Result> CallStmResetAsync(CommandArguments<RebootData> argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested) return Result.Cancelled(cancellationToken);

        var rebootData = argument.Input;

        // Only RequestApplicationMode selects bsApp; every other reboot status is sent as bsIsp.
        var command = new RunCommandV2<CMD_STM_ID, BOOT_STATE>(
            new SourcePart(OverrideSourceCode),
            new DestinationPart(OverrideDestType ?? DEST_CODE.dcNRF52),
            CMD_GROUP_ID.cgSTM,
            CMD_STM_ID.StmReset,
            rebootData.Status == RebootStatus.RequestApplicationMode
                ? BOOT_STATE.bsApp
                : BOOT_STATE.bsIsp);

        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, STMResetParser21>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in command.Header),
            default);

        var operation = new DeviceOperation(Device);

        var data = PrepareCommand.FromStruct(Device, in command);
        var result = await operation.ExecuteAsync(data, pipeline, argument, cancellationToken);
        return result;
    }

    public async ValueTask<Result<FirmwareNumericVersion>> GetNRFVersionAsync(CommandArguments argument, CancellationToken cancellationToken)
    {
        // A successful service result is returned as it is, so the device command below runs only
        // when the service route fails.
        var serviceResult = await GetNRFVersionFromServiceAsync(cancellationToken);
        if (serviceResult) return serviceResult;

        // The command version is chosen by the NRF device type: UIMP20 types use the V2 command,
        // all others use V1.
        return Device.NRFDeviceType.IsUIMP20DeviceType()
            ? await GetNRFVersionV2Async(argument, cancellationToken)
            : await GetNRFVersionV1Async(argument, cancellationToken);
    }

    public async ValueTask<Result<string>> GetSerialNumberAsync(CommandArguments argument, CancellationToken cancellationToken)
    {
        var serialNumberResult = await GetSerialNumberV2GenericAsync(argument, cancellationToken);

        // Only wireless devices fall back to the NRF52 service; for wired devices the failed
        // generic result is returned unchanged.
        if (serialNumberResult.IsFailed && Device.LowLevelDevice.IsWirelessDevice())
        {
            return await GetSerialNumberFromNRF52ServiceAsync(cancellationToken);
        }

        return serialNumberResult;
    }

    public async ValueTask<Result> SetAutostartTrainingModeAsync(CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException(cancellationToken);
        // Reconnection is attempted before sending; if it fails, no command goes out.
        if (!await ReconnectAsync(false, cancellationToken))
            return new InvalidOperationException("Device is not connected");

        var command = new RunCommandV2<CMD_STM_ID, CMD_STATUS>(
            new SourcePart(OverrideSourceCode),
            new DestinationPart(OverrideDestType ?? DEST_CODE.dcNRF52),
            CMD_GROUP_ID.cgSTM,
            CMD_STM_ID.StmAutostartModes,
            CMD_STATUS.csAllowed);

        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, ByteMappedParser<CMD_STATUS>, CMD_STATUS>(
            new UIMP20HeaderPrepass<CMD_STM_ID>(in command.Header),
            default);

        var descriptor = new DeviceOperation<CMD_STATUS>(Device);

        var data = PrepareCommand.FromStruct(Device, in command);
        var result = await descriptor.ExecuteAsync(data, pipeline, argument, cancellationToken);
        // The failure's exception is carried over into the non-generic Result, because this method
        // returns no status value.
        if (!result) return Result.Error(result.Exception);

        // The request sends csAllowed, and a reply of either csAllowed or csForbidden counts as
        // success; any other mapped status byte is reported as an error.
        switch (result.Value)
        {
            case CMD_STATUS.csAllowed:
            case CMD_STATUS.csForbidden:
                return Result.Ok();

            default:
                return new InvalidOperationException("Invalid status for autostart training mode");
        }
    }

    /// <summary>
    /// Bypasses DeviceOperation: packet.Data is sent as already-prepared bytes within SendTimeout,
    /// and the reply is awaited separately within WaitResponseTimeout.
    /// </summary>
    public async ValueTask<Result<int>> CallSetFileDataPacket20Async(FilePacket packet, DeviceTimings timings, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested) return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(false, cancellationToken))
            return new InvalidOperationException("Unable to connect to device");

        var sendingFlightResult = await Device.SendPreparedCommandAsync(packet.Data, timings.SendTimeout, cancellationToken);
        if (!sendingFlightResult)
        {
            return new InvalidOperationException("Packet lost while sending data to device", sendingFlightResult.Exception);
        }

        // Whatever response arrives next on Device.Responses is taken as the reply to this packet.
        var rawFlightResult = await Device.Responses.WaitNextAsync(timings.WaitResponseTimeout, cancellationToken);
        if (!rawFlightResult)
        {
            return new InvalidOperationException("Packet lost while waiting for response from device");
        }

        // Built only to configure the prepass, since the outgoing packet was serialized elsewhere;
        // it describes a file-write command in the file group.
        var header = new UIMP20Header<CMD_FS_ID>(
            new SourcePart(OverrideSourceCode),
            new DestinationPart(OverrideDestType ?? DEST_CODE.dcNRF52),
            COMMAND_CODE.cmFLP_WRITE,
            CMD_GROUP_ID.cgFile,
            CMD_FS_ID.FlpWrite);

        var pipeline = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FileWriteParser20, int>(new UIMP20HeaderPrepass<CMD_FS_ID>(in header), default);
        // The raw reply is decoded synchronously as a byte span, and the pipeline's int result, or
        // its failure, is returned directly.
        return pipeline.Deserialize((Span<byte>)rawFlightResult.Value);
    }
}
