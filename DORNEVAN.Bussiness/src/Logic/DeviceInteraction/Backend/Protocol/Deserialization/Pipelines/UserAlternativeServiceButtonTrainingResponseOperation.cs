/*
 * Handles the replies to a user alternative service button training command with a two-step flow.
 * ExecuteAsync refuses to start on a cancelled token or a disconnected device, then awaits a
 * packet from the device's response queue. It deserializes the packet through the pipeline, which
 * checks the UIMP 2.0 header and maps the payload to a button-training state. Done completes the
 * operation and process waits for one further packet. Start, error or any other value produce an
 * error result with a message specific to this command.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Pipelines;

[StructLayout(LayoutKind.Auto)]
internal readonly struct UserAlternativeServiceButtonTrainingResponseOperation(IglaDevice device, DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, ByteMappedParser<CMD_STM_ID_BTNS>, CMD_STM_ID_BTNS> pipeline)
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
        // A failed pipeline result carries the exception from whichever step rejected the packet,
        // the header check or the parser, and it is returned as is.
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
            return new NotSupportedException("User alternative service button training is not supported by this device");
        }
        if (badSettingsState == CMD_STM_ID_BTNS.CMD_ST_IN_BTN_ERR)
        {
            return new InvalidOperationException("Error event handled on attempt to learn button");
        }
        // Example: a first reply mapped to process skips the three checks above and continues to
        // the second read below.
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
        // The switch decides from the second reply alone; process is not listed, so a device still
        // processing yields the default error.
        return badSettingsState switch
        {
            CMD_STM_ID_BTNS.CMD_ST_IN_BTN_DONE => Result.Ok(),
            CMD_STM_ID_BTNS.CMD_ST_IN_BTN_ERR => new InvalidOperationException("Error while activating user alternative service button training"),
            CMD_STM_ID_BTNS.CMD_ST_IN_BTN_PAUSE => new InvalidOperationException("ser alternative service button training is in pause state"),
            CMD_STM_ID_BTNS.CMD_ST_IN_BTN_START => new NotSupportedException("Invalid state for next iteration; something went wrong"),
            _ => new InvalidOperationException("Unknown error state for next iteration"),
        };
    }
}
