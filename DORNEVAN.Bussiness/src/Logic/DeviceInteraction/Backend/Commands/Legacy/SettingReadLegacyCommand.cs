/*
 * Reads one device parameter with the legacy GetParam command and returns its access type, data
 * type and raw bytes. ExecuteAsync builds the request frame once, before any I/O. It then runs a
 * number of attempts, and each attempt goes through the connect, send, wait and parse steps in
 * turn. When a step fails, the next attempt starts. On the last attempt, any failure becomes an
 * InvalidOperationException that carries that step's message. Cancellation and the overall time
 * budget are checked before each attempt, and the only state the steps share is the wrapped
 * device.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.Legacy;

/// <summary>
/// Provides command to read a device setting or parameter (e.g. in Sensor it's Vregion)
/// <b>Important: </b>Value returns as is (binary or ASCII string), supports endian conversion (bytes inversion), has no conversion to specific type.
/// </summary>
internal readonly struct SettingReadLegacyCommand :
    IProtocolCommandWithParameters<SettingReadRequest, SettingReadCommandLegacyParameters, SettingReadResponse>
{
    /// <summary>
    /// The same command code is written into the request header and is also required in the
    /// response header by StateParsingResponse, so a reply to another command fails parsing.
    /// </summary>
    private const COMMAND_CODE_UIMP Command = COMMAND_CODE_UIMP.GET_PARAM_COMMAND;
    /// <summary>
    /// Each message takes the parameter id as {0}. FinalError is reached only when the attempt
    /// count is zero or negative, because on the last attempt every failing step returns its own
    /// error first.
    /// </summary>
    private const string FinalError = "Maximum retry count reached; no data while processing [{0}] GetParam";
    private const string CancelledError = "Cancelled while processing [{0}] GetParam request";
    private const string OperationTimeoutError = "Timeout while processing [{0}] GetParam request";
    private const string ReconnectionError = "Unable to establish connection to send [{0}] GetParam data";
    private const string SendError = "Unable to send [{0}] GetParam data to device";
    private const string ReceiveNextError = "Unable to receive data from device while waiting for [{0}] GetParam";
    private const string ParsingError = "Unable to parse data for [{0}] GetParam request from device";
    private const string UnauthorizedAccessError =
        "Unable to get data for [{0}] GetParam, because it's secured or not exists";

    /// <summary>
    /// The device supplies the connection, the send path, the response queue and the context
    /// PrepareCommand uses to serialize frames.
    /// </summary>
    private readonly IglaDevice device;

    public SettingReadLegacyCommand(IglaDevice device)
    {
        this.device = device;
    }
    
    public async ValueTask<Result<SettingReadResponse>> ExecuteAsync(SettingReadRequest request,
        SettingReadCommandLegacyParameters parameters, CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
        {
            return new OperationCanceledException(ct);
        }

        PARAM_ID parameterId = request.Parameter;
        // Values set on the request take priority; otherwise the default timings, a 1500 ms
        // overall budget and 2 attempts are used.
        DeviceTimings deviceTimings = request.GetDeviceTimingsOrDefault(DeviceTimings.Default);
        TimeSpan executionTimeout = request.GetTimeoutOrDefault(TimeSpan.FromMilliseconds(1500));
        int maxRetryCount = request.GetMaxRetryCountOrDefault(2);
        bool useNrfWorkaround = parameters.UseNRF7dot2Workaround;

        // Stage: Preparing command (first to avoid unnecessary work later)
        DeviceData preparedCommand = useNrfWorkaround
            ? StatePreparingCommandWithWorkaroundForNRF72(parameters.Source, request)
            : StatePreparingCommand(parameters.Source, request);
        
        // The budget starts only after the frame is built, and it is checked only at the top of
        // each attempt, so an attempt already in progress is not cut off when the budget expires;
        // an infinite budget skips the check.
        var operationTimeout = new OperationTimeout(executionTimeout);
        for (int currentRetry = 0; currentRetry < maxRetryCount; currentRetry++)
        {
            if (ct.IsCancellationRequested)
            {
                return new OperationCanceledException(ct);
            }

            if (!operationTimeout.IsInfinite && operationTimeout.IsExpired)
            {
                return new TimeoutException(String.Format(OperationTimeoutError, parameterId));
            }

            // State: Connecting
            Result connectingResult = await StateConnecting(ct);
            // On the last attempt this failure check runs before the cancellation check, so a
            // cancelled connect there is reported as ReconnectionError. Example with 2 attempts:
            // attempt 0 fails to connect and continues, then attempt 1 fails again and returns
            // ReconnectionError with the inner exception.
            if (currentRetry >= maxRetryCount - 1 && connectingResult.IsFailed)
            {
                return new InvalidOperationException(
                    String.Format(ReconnectionError, parameterId),
                    connectingResult.Exception);
            }

            if (connectingResult.ErrorIs<OperationCanceledException>())
            {
                return new OperationCanceledException(String.Format(CancelledError, parameterId), ct);
            }

            // Earlier attempts drop the failure and start over, reconnecting and resending the
            // same prepared frame.
            if (connectingResult.IsFailed)
            {
                continue;
            }
            
            // State: Sending data
            Result sendingResult = await StateSendingData(preparedCommand, deviceTimings, ct);
            if (currentRetry >= maxRetryCount - 1 && sendingResult.IsFailed)
            {
                return new InvalidOperationException(String.Format(SendError, parameterId), sendingResult.Exception);
            }

            if (sendingResult.ErrorIs<OperationCanceledException>())
            {
                return new OperationCanceledException(String.Format(CancelledError, parameterId), ct);
            }

            if (sendingResult.IsFailed)
            {
                continue;
            }

            // State: Waiting for result
            Result<DeviceData> responseWaitingResult =
                await StateWaitingResult(deviceTimings, ct);
            // A wait that ends with no reply counts as a failure here, so it is retried in the
            // same way as a send error.
            if (currentRetry >= maxRetryCount - 1 && responseWaitingResult.IsFailed)
            {
                return new InvalidOperationException(
                    String.Format(ReceiveNextError, parameterId),
                    responseWaitingResult.Exception);
            }

            if (responseWaitingResult.ErrorIs<OperationCanceledException>())
            {
                return new OperationCanceledException(String.Format(CancelledError, parameterId), ct);
            }

            if (responseWaitingResult.IsFailed)
            {
                continue;
            }
            
            // State: Parsing Response
            Result<SettingReadResponse> responseParsingResult =
                StateParsingResponse(parameters.Source, request, responseWaitingResult.Value);
            if (responseParsingResult.IsSuccess)
            {
                return responseParsingResult;
            }
            
            // On earlier attempts, parse failures other than the two cases below reach the end of
            // the loop body and are retried with a full reconnect, resend and wait.
            if (currentRetry >= maxRetryCount - 1 && responseParsingResult.IsFailed)
            {
                return new InvalidOperationException(
                    String.Format(ParsingError, parameterId),
                    responseParsingResult.Exception);
            }

            if (responseParsingResult.ErrorIs<OperationCanceledException>())
            {
                return new OperationCanceledException(String.Format(CancelledError, parameterId), ct);
            }

            // The parser reports a secured or missing parameter as NotSupportedException, and this
            // ends the loop at once without a retry, except on the last attempt, where the
            // ParsingError check above takes precedence.
            if (responseParsingResult.ErrorIs<NotSupportedException>())
            {
                return new InvalidOperationException(
                    String.Format(UnauthorizedAccessError, parameterId),
                    responseParsingResult.Exception);
            }
        }

        return new InvalidOperationException(String.Format(FinalError, parameterId));
    }
    
    private DeviceData StatePreparingCommand(
        SOURCE_CODE source,
        SettingReadRequest request)
    {
        DEST_CODE destination = request.Destination;
        PARAM_ID parameterId = request.Parameter;

        // The frame is the UIMP10 header (source, destination, GetParam code) followed directly by
        // the parameter id, and PrepareCommand turns it into bytes ready for the device.
        var preparedCommand = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_UIMP>, PARAM_ID>
        (
            new UIMP10Header<COMMAND_CODE_UIMP>(new SourcePart(source), new DestinationPart(destination), Command),
            parameterId
        );

        DeviceData deviceData = PrepareCommand.FromStruct(device, preparedCommand);
        return deviceData;
    }
    
    
    /// <summary>
    /// The command sequence is more complex due to a workaround for a bug in the nRF7.2:
    /// an additional zero byte is sent after the parameter identifier.
    /// </summary>
    private DeviceData StatePreparingCommandWithWorkaroundForNRF72(
        SOURCE_CODE source,
        SettingReadRequest request)
    {
        DEST_CODE destination = request.Destination;
        PARAM_ID parameterId = request.Parameter;

        // This frame is the same as the one built by StatePreparingCommand, except that a single
        // zero byte follows the parameter id in the payload.
        var preparedCommand = new CompositeProtocolCommand<UIMP10Header<COMMAND_CODE_UIMP>, 
            AdditionalData<PARAM_ID, byte>>(new UIMP10Header<COMMAND_CODE_UIMP>(new SourcePart(source), new DestinationPart(destination), Command), 
            new AdditionalData<PARAM_ID, byte>(parameterId, 0));

        return  PrepareCommand.FromStruct(device, in preparedCommand);
    }
    
    private ValueTask<Result> StateConnecting(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled("Setting read procedure has been cancelled", cancellationToken);
        }

        // The Result returned by the low-level reconnect decides whether this attempt goes on to
        // sending.
        return device.LowLevelDevice.ReconnectAsync(false, cancellationToken);
    }
    
    private ValueTask<Result> StateSendingData(DeviceData operation, DeviceTimings deviceTimings,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled(cancellationToken);
        }

        // This uses the per-send timeout from the timings, which is separate from the overall
        // operation budget.
        return device.SendPreparedCommandAsync(operation, deviceTimings.SendTimeout, cancellationToken);
    }
    
    private async ValueTask<Result<DeviceData>> StateWaitingResult(DeviceTimings deviceTimings,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        // This takes the next queued response within WaitResponseTimeout; the reply is not matched
        // to the request here, only later by the header check during parsing.
        OptionalValue<DeviceData> waitResult =
            await device.Responses.WaitNextAsync(deviceTimings.WaitResponseTimeout, cancellationToken);

        if (!waitResult.HasValue)
        {
            return new InvalidOperationException("No data from device");
        }

        return waitResult.Value;
    }
    
    private static Result<SettingReadResponse> StateParsingResponse(
        SOURCE_CODE source,
        SettingReadRequest request,
        in DeviceData deviceResponse)
    {
        ReadOnlySpan<byte> receivedSpan = deviceResponse.AsReadOnlySpan();
        
        if (receivedSpan.IsEmpty)
        {
            return new InvalidOperationException(receivedSpan.MakeErrorDescriptionForEmptyMessage());
        }
        
        // The reply must carry the request's destination, converted to its client code, and the
        // GetParam command code; anything else is a parse failure and leads to a retry.
        if (!receivedSpan.CheckValidIglaHeaderGeneric(request.Destination.ToClientCode(), Command))
        {
            return new InvalidOperationException(
                receivedSpan.MakeErrorDescriptionForIglaHeader(source, Command));
        }

        // Replies whose data length fails the check against 1 are rejected before the payload is
        // read.
        if (!receivedSpan.CheckForDataLengthIgla(1))
        {
            return new InvalidOperationException(receivedSpan.MakeErrorForDataLengthIgla(1));
        }
        
        // This skips the header together with its command id part, leaving only the GetParam
        // payload for the parser.
        ReadOnlySpan<byte> contentsSpan = 
            receivedSpan.SkipIglaHeader(AdditionalGenericIglaHeaderSize.Size_CMD_ID);

        var parser = new GetSetParamResponseParser(contentsSpan);
        
        // ExecuteAsync maps this exception to UnauthorizedAccessError.
        if (parser.IsParamSecuredOrNotExist)
        {
            return new NotSupportedException("Parameter is secured or not exists on device");
        }

        var commandResponse = new SettingReadResponse()
        {
            Access = parser.AccessType,
            Type = parser.DataType,
            Data = parser.GetBytesLittleEndian(), // Bytes are returned in little-endian order
        };
        return commandResponse;
    }
}
