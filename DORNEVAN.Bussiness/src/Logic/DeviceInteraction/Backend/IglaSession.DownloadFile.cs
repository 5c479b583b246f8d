/*
 * Two session operations that follow the same steps: check cancellation, reconnect, send one
 * command, take one reply and decode it through a DeserializationPipeline into a Result.
 * DownloadFileAsync sends an already encoded FilePacket and reads the reply as a file-system write
 * response that yields an int. StartTrainingWarningButtonStartAsync builds a run command,
 * serializes it with PrepareCommand.FromStruct and runs it through a DeviceOperation, then maps
 * the returned status to success or error. Both address the reply with OverrideSourceCode and
 * OverrideDestType, and the destination falls back to IGLA.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal partial class IglaSession
{
    /// <summary>
    /// packet.Data is sent exactly as given, so it must already be a complete frame, with stuffing
    /// applied if the device needs it.
    /// </summary>
    public async ValueTask<Result<int>> DownloadFileAsync(FilePacket packet, DeviceTimings timings,
        CancellationToken cancellationToken)
    {
        // Checked before any connection attempt; the exception becomes a failed Result through
        // conversion rather than being thrown.
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(false, cancellationToken))
            return new InvalidOperationException("Unable to connect to device");

        var err = await Device.SendPreparedCommandAsync(packet.Data, timings.SendTimeout, cancellationToken);
        if (!err.IsSuccess)
        {
            return new InvalidOperationException("Packet lost while sending data to device", err.Exception);
        }

        // Takes the next queued response within WaitResponseTimeout; an empty result is reported
        // as a lost packet.
        var response =
            await Device.Responses.WaitNextAsync(timings.WaitResponseTimeout, cancellationToken);
        if (!response.HasValue)
        {
            return new InvalidOperationException("Packet lost while waiting for response from device");
        }

        var source = new SourcePart(OverrideSourceCode);
        var dest = new DestinationPart(OverrideDestType ?? DEST_CODE.IGLA);

        // Describes the header the reply is expected to carry: a 16-bit command header in the
        // file-system group with the FWRITE id. The prepass checks this before FileWriteParser21
        // reads the payload.
        var prepass = new UIMP20HeaderPrepass<CMD_FS_ID>(new UIMP20Header<CMD_FS_ID>(source, dest,
            COMMAND_CODE.UTRC3_COMMAND_HEADER_16b, CMD_GROUP_ID.CMD_GROUP3_FS, CMD_FS_ID.CMD_FS_ID_3_FWRITE));

        // The pipeline's Result, whether a value or an error, is returned to the caller as it is.
        var output = new DeserializationPipeline<UIMP20HeaderPrepass<CMD_FS_ID>, FileWriteParser21, int>
                (prepass, new())
            .Deserialize((Span<byte>)response.Value);

        return output;
    }

    public async ValueTask<Result> StartTrainingWarningButtonStartAsync(Domain.DeviceInteraction.Commands.CommandArguments argument, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new OperationCanceledException(cancellationToken);

        if (!await ReconnectAsync(false, cancellationToken))
            return Result.Error(new InvalidOperationException($"Device is not connected"));

        var source = new SourcePart(OverrideSourceCode);
        // Without an override, the command goes to DEST_CODE.IGLA.
        var dest = OverrideDestType ?? DEST_CODE.IGLA;

        // Asks the STM group to start the training warning button, with status START.
        var queryConfiguration =
            new RunCommandV2<CMD_STM_ID, CMD_STATUS>(source, new DestinationPart(dest), CMD_GROUP_ID.CMD_GROUP2_STM,
                CMD_STM_ID.CMD_STM_ID_5_TRAINING_WARNING_BUTTON, CMD_STATUS.CMD_STATUS_1_START);

        // The prepass is built from the header of the command being sent, so the reply is matched
        // against that request; ByteMappedParser turns the reply byte into a CMD_STATUS.
        var pipeline =
            new DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, ByteMappedParser<CMD_STATUS>, CMD_STATUS>(
                new UIMP20HeaderPrepass<CMD_STM_ID>(queryConfiguration.Header),
                new ByteMappedParser<CMD_STATUS>());

        var device = new DeviceOperation<CMD_STATUS>(Device);
        // Serializes the command struct, stamps in the device's physical interface and applies
        // byte stuffing when the device requires it.
        var innerData = PrepareCommand.FromStruct(Device, in queryConfiguration);

        var configurationResult =
            await device.ExecuteAsync(innerData, pipeline, argument, cancellationToken);
        if (!configurationResult.IsSuccess)
        {
            return Result.Error(configurationResult.Exception!);
        }

        // Only a START status echoed back counts as success. OFF gets its own error message, and
        // any other status gets a generic failure.
        Result res = configurationResult.Value switch
        {
            CMD_STATUS.CMD_STATUS_0_OFF => new InvalidOperationException("Failed to activate warning button training"),
            CMD_STATUS.CMD_STATUS_1_START => Result.Ok(),
            _ => new InvalidOperationException("Failed to start warning button training"),
        };

        return res;
    }
}
