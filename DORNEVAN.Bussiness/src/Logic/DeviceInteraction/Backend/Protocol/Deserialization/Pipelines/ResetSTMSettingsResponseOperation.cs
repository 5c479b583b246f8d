/*
 * Waits for and interprets the device's replies to a reset-settings command. ExecuteAsync fails
 * early on a cancelled token or a disconnected device. It then takes packets from the device's
 * response queue and passes each through the pipeline, whose header prepass checks the UIMP 2.0
 * header before the payload is mapped to a command status. At most two packets are read: the first
 * may finish the operation or signal that work is in progress, and the second must then carry the
 * final status.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Pipelines;

[StructLayout(LayoutKind.Auto)]
internal readonly struct ResetSTMSettingsResponseOperation(IglaDevice device, DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, ByteMappedParser<CMD_STATUS>, CMD_STATUS> pipeline)
{
    public async ValueTask<Result> ExecuteAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException("Operation cancelled while processing response pipeline", cancellationToken);
        }
        if (!device.Connected)
        {
            return new InvalidOperationException("Device disconnected while processing response pipeline");
        }
        var responses = device.Responses;
        var responseResult = await responses
            .WaitNextAsync(cancellationToken);
        if (!responseResult)
        {
            return new InvalidOperationException("Packet lost while waiting for data from device");
        }
        // Errors from the header check or the payload parser are passed on unchanged with their
        // exception.
        var result = pipeline
            .Deserialize(responseResult.Value);
        if (!result)
        {
            return Result.Error(result.Exception);
        }
        var badSettingsState = result.Value;
        if (badSettingsState == CMD_STATUS.CMD_ST_DONE)
        {
            return Result.Ok();
        }
        // A start status in the first reply is taken to mean the device does not support the
        // command, so it maps to NotSupportedException.
        if (badSettingsState == CMD_STATUS.CMD_ST_START)
        {
            return new NotSupportedException("Reset settings command is not supported by this device");
        }
        if (badSettingsState == CMD_STATUS.CMD_ST_ERR)
        {
            return new InvalidOperationException("Error while resetting settings on STM");
        }
        if (badSettingsState != CMD_STATUS.CMD_ST_PROCESS)
        {
            return new InvalidOperationException("Unknown error state for next iteration");
        }
        responseResult = await responses
            .WaitNextAsync(cancellationToken);
        if (!responseResult)
        {
            return new InvalidOperationException("Packet lost while waiting for data (next iteration) from device");
        }
        result = pipeline
            .Deserialize(responseResult.Value);
        if (!result)
        {
            return Result.Error(result.Exception);
        }
        badSettingsState = result.Value;
        // Here a second process status is not accepted; it falls into the default branch along
        // with any unlisted value.
        return badSettingsState switch
        {
            CMD_STATUS.CMD_ST_DONE => Result.Ok(),
            CMD_STATUS.CMD_ST_ERR => new InvalidOperationException("Error while resetting settings on STM"),
            CMD_STATUS.CMD_ST_PAUSE => new InvalidOperationException("Resetting settings command for STM is in pause state"),
            CMD_STATUS.CMD_ST_START => new NotSupportedException("Invalid state for next iteration; something went wrong"),
            _ => new InvalidOperationException("Unknown error state for next iteration"),
        };
    }
}
