/*
 * Reads and interprets the device's replies to an ignore-buttons training command. ExecuteAsync
 * checks cancellation and the connection, waits for one packet from the device's response queue,
 * and runs it through the injected pipeline. The pipeline first validates the UIMP 2.0 header and
 * then maps the payload to a button-training state. A done state succeeds at once, a process state
 * makes it wait for exactly one more packet, and any other state becomes an error result. Failures
 * are returned as results rather than thrown.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Pipelines;

[StructLayout(LayoutKind.Auto)]
internal readonly struct IgnoreButtonTrainingResponseOperation(IglaDevice device, DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, ByteMappedParser<CMD_STM_ID_BTNS>, CMD_STM_ID_BTNS> pipeline)
{
    public async ValueTask<Result> ExecuteAsync(CancellationToken cancellationToken)
    {
        // Both checks run before anything is awaited, so a cancelled token or a disconnected
        // device yields an error without consuming a packet.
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
        var result = pipeline
            .Deserialize(responseResult.Value);
        if (!result)
        {
            return Result.Error(result.Exception);
        }
        var badSettingsState = result.Value;
        if (badSettingsState == CMD_STM_ID_BTNS.CMD_ST_IN_BTN_DONE)
        {
            return Result.Ok();
        }
        if (badSettingsState == CMD_STM_ID_BTNS.CMD_ST_IN_BTN_START)
        {
            return new NotSupportedException("Reset settings command is not supported by this device");
        }
        if (badSettingsState == CMD_STM_ID_BTNS.CMD_ST_IN_BTN_ERR)
        {
            return new InvalidOperationException("Error while resetting settings on STM");
        }
        // Only the process state falls through to a second read; every other value not handled
        // above ends here.
        if (badSettingsState != CMD_STM_ID_BTNS.CMD_ST_IN_BTN_PROCESS)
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
        // The second reply is final: a process state is not accepted here and, like any unlisted
        // value, lands in the default branch.
        return badSettingsState switch
        {
            CMD_STM_ID_BTNS.CMD_ST_IN_BTN_DONE => Result.Ok(),
            CMD_STM_ID_BTNS.CMD_ST_IN_BTN_ERR => new InvalidOperationException("Error while waiting for ignore buttons exit"),
            CMD_STM_ID_BTNS.CMD_ST_IN_BTN_PAUSE => new InvalidOperationException("Ignore buttons training is in pause state"),
            CMD_STM_ID_BTNS.CMD_ST_IN_BTN_START => new NotSupportedException("Invalid state for next iteration; something went wrong"),
            _ => new InvalidOperationException("Unknown error state for next iteration"),
        };
    }
}
