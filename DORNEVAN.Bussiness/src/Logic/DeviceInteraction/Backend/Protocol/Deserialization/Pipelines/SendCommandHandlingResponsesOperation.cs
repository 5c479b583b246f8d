/*
 * Waits for and interprets a device's responses to a button-related command. After checking
 * cancellation and connection, it takes one packet from the device's response stream, deserializes
 * it through the pipeline to a CMD_STM_ID_BTNS value, and maps that value onto a Result. RESET
 * succeeds at once, DELETE and ERR fail, and OK triggers a second wait whose packet decides the
 * final outcome. Any other first value ends in an unknown-state failure.
 */
using System.Runtime.InteropServices;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Pipelines;

[StructLayout(LayoutKind.Auto)]
internal readonly struct SendCommandHandlingResponsesOperation
{
    private readonly IglaDevice device;
    private readonly DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, ByteMappedParser<CMD_STM_ID_BTNS>, CMD_STM_ID_BTNS> pipeline;

    public SendCommandHandlingResponsesOperation(IglaDevice device,
        DeserializationPipeline<UIMP20HeaderPrepass<CMD_STM_ID>, ByteMappedParser<CMD_STM_ID_BTNS>, CMD_STM_ID_BTNS> pipeline)
    {
        this.device = device;
        this.pipeline = pipeline;
    }

    /// <summary>
    /// The checks run in order, so a cancelled token is reported before a disconnect, and both
    /// return before any packet is consumed.
    /// </summary>
    public async ValueTask<Result> ExecuteAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException("Operation cancelled while processing response pipeline",
                cancellationToken);
        }

        if (!device.Connected)
        {
            return new InvalidOperationException("Device disconnected while processing response pipeline");
        }
        
        var iterations = device.Responses;
        // Consumes one response from the device's stream; a failed wait is reported as a lost
        // packet.
        var binaryResult = await iterations.WaitNextAsync(cancellationToken);
        
        if (!binaryResult)
        {
            return new InvalidOperationException("Packet lost while waiting for data from device");
        }
        
        var deserializeResult = pipeline.Deserialize(binaryResult.Value);
        // Deserialization failures are passed on with the pipeline's own exception.
        if (!deserializeResult) return Result.Error(deserializeResult.Exception);

        var parseResult = deserializeResult.Value;
        if (parseResult == CMD_STM_ID_BTNS.RESET)
        {
            return Result.Ok();
        }
        else if (parseResult == CMD_STM_ID_BTNS.DELETE)
        {
            return new NotSupportedException("Reset settings command is not supported by this device");
        }
        else if (parseResult == CMD_STM_ID_BTNS.ERR)
        {
            return new InvalidOperationException("Error event handled on attempt to learn button");
        }
        else if (parseResult == CMD_STM_ID_BTNS.OK)
        {
            //Protection from broken scenario: 1 iteration came, but 2+ are lost
            //And we are trying to get last one, that will come after lost packets
            binaryResult = await iterations.WaitNextAsync(cancellationToken);
        
            if (!binaryResult)
            {
                return new InvalidOperationException("Packet lost while waiting for data (next iteration) from device");
            }
        
            // The second packet is mapped on its own terms: RESET and CLEAR succeed, while DELETE
            // and every other value fail, so OK at this point counts as a failure.
            deserializeResult = pipeline.Deserialize(binaryResult.Value);
            if (!deserializeResult) return Result.Error(deserializeResult.Exception);

            return deserializeResult.Value switch
            {
                CMD_STM_ID_BTNS.RESET => Result.Ok(),
                CMD_STM_ID_BTNS.CLEAR => Result.Ok(),
                CMD_STM_ID_BTNS.DELETE => new InvalidOperationException("Failed to activate alternative service button training or clean it"),
                _ => new InvalidOperationException("Failed to start alternative service button training or clean it"),
            };
        }

        // Reached when the first value is none of RESET, DELETE, ERR or OK.
        return new InvalidOperationException("Unknown error state for next iteration");
    }
}
