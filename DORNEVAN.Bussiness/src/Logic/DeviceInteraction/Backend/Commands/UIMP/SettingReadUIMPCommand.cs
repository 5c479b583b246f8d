/*
 * Reads one device parameter over UIMP with a GetParamV2 request, retrying within an overall
 * timeout. Each attempt checks cancellation and the deadline, reconnects if the device is down,
 * and sends the prepared bytes. It then waits for the next entry in the device's response queue
 * and parses it after skipping its header. The generic struct converts the payload to T and
 * returns any thrown exception as a failed result. The non-generic struct returns the payload as
 * little-endian bytes and lets exceptions propagate.
 */
using System.Runtime.InteropServices;
using DORNEVAN.Bussiness.Domain;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Extensions;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;


namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP;


internal readonly struct SettingReadUIMPCommand<T> : IProtocolCommandWithParameters<
    SettingReadRequest<T>,
    GenericCommandParameters,
    SettingReadResponse<T>>
{
    /// <summary>
    /// Each format string takes the parameter id as its only argument.
    /// </summary>
    private const string OperationTimeoutError = "Timeout while processing [{0}] Get/SetParam request";
    private const string ReconnectionError = "Unable to establish connection to send [{0}] Get/SetParam data";
    private const string SendError = "Unable to send [{0}] Get/SetParam data to device";
    private const string ReceiveNextError = "Unable to receive data from device while waiting for [{0}] Get/SetParam";

    private readonly IglaDevice device;

    public SettingReadUIMPCommand(IglaDevice device)
    {
        this.device = device;
    }

    public async ValueTask<Result<SettingReadResponse<T>>> ExecuteAsync(SettingReadRequest<T> request,
        GenericCommandParameters parameters, CancellationToken ct)
    {
        try
        {
            if (ct.IsCancellationRequested) return new OperationCanceledException(ct);

            // The source comes from the parameters, the destination from the request.
            var sourceCode = parameters.Source;
            var destinationCode = request.Destination;
            var paramId = request.Parameter;

            // These defaults apply when the request carries no value: 1500 ms overall and 2
            // attempts. With maxRetry 2 the loop runs attempts 0 and 1; a value of 0 or less skips
            // the loop and goes straight to the maximum-retry error.
            var timings = request.GetDeviceTimingsOrDefault(DeviceTimings.Default);
            var timeout = request.GetTimeoutOrDefault(TimeSpan.FromMilliseconds(1500));
            var maxRetry = request.GetMaxRetryCountOrDefault(2);

            var requestInstance = new GetParamV2(
                source: new Author.GlobalConf.SourcePart(sourceCode),
                destination: new Author.GlobalConf.DestinationPart(destinationCode),
                paramId: paramId
            );

            // The request is serialized once, and the same prepared bytes are resent on every
            // attempt.
            var prepared = requestInstance.FromStruct(device: device);
            var responseQueue = device.Responses;
            // The deadline starts here, before the first attempt, so it covers all attempts
            // together. It is checked only at the start of each attempt, so a single attempt may
            // run past it.
            var opTimeout = new OperationTimeout(timeout);
            for (var currentRetry = 0; currentRetry < maxRetry; currentRetry++)
            {
                if (ct.IsCancellationRequested) return new OperationCanceledException(ct);

                if (!opTimeout.IsInfinite && opTimeout.IsExpired)
                    return new TimeoutException(string.Format(OperationTimeoutError, paramId));

                if (!device.Connected)
                {
                    // A failed reconnect skips the rest of this attempt and moves on to the next
                    // one.
                    var reconnect = await device.LowLevelDevice.ReconnectAsync(cancellationToken: ct);
                    if (currentRetry >= maxRetry && !reconnect)
                        return new InvalidOperationException(string.Format(ReconnectionError, paramId));

                    if (!reconnect) continue;
                }

                var sendResult = await device.SendPreparedCommandAsync(prepared, timings.SendTimeout, ct);
                if (currentRetry >= maxRetry && !sendResult)
                    return new InvalidOperationException(string.Format(SendError, paramId));

                if (!sendResult) continue;
                
                // Waits for whatever response arrives next in the device's queue. If nothing
                // arrives, the if below is not entered and the loop tries again with a fresh send.
                var response = await responseQueue.WaitNextAsync(timings.WaitResponseTimeout, ct);
                
                if (currentRetry >= maxRetry && !sendResult)
                    return new InvalidOperationException();
                
                if (response)
                {
                    // The header is stripped first, so the parser sees only the Get/SetParam
                    // payload.
                    var responseAwaitBytes = response.Value.AsReadOnlySpan().SkipIglaXHeader();
                    var responseAwait = new GetSetParamResponseParser(responseAwaitBytes);

                    // A secured or missing parameter ends the operation at once, without retrying.
                    if (responseAwait.IsParamSecuredOrNotExist)
                        return new InvalidOperationException(string.Format(ReceiveNextError, paramId));

                    return new SettingReadResponse<T>
                    {
                        Access = responseAwait.AccessType,
                        Type = responseAwait.DataType,
                        Data = responseAwait.GetDeserializedData<T>()
                    };
                }
            }

            // Reached after every attempt ended without a parsed response.
            return new InvalidOperationException("Maximum retry count reached; no data while processing Get/SetParam");
        }
        catch (Exception ex)
        {
            // Any exception thrown while building, sending or parsing becomes a failed result
            // instead of escaping to the caller.
            return ex;
        }
    }
}


/// <summary>
/// Follows the same flow as the generic version but returns the payload as little-endian bytes with
/// no conversion. It has no try/catch, so exceptions from the device or parser reach the caller.
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct SettingReadUIMPCommand : IProtocolCommandWithParameters<
    SettingReadRequest,
    GenericCommandParameters,
    SettingReadResponse>
{
    private const string OperationTimeoutError = "Timeout while processing [{0}] Get/SetParam request";
    private const string ReconnectionError = "Unable to establish connection to send [{0}] Get/SetParam data";
    private const string SendError = "Unable to send [{0}] Get/SetParam data to device";
    private const string ReceiveNextError = "Unable to receive data from device while waiting for [{0}] Get/SetParam";

    private readonly IglaDevice device;

    public SettingReadUIMPCommand(IglaDevice device)
    {
        this.device = device;
    }

    public async ValueTask<Result<SettingReadResponse>> ExecuteAsync(SettingReadRequest request,
        GenericCommandParameters parameters, CancellationToken ct)
    {
        if (ct.IsCancellationRequested) return new OperationCanceledException(ct);

        var sourceCode = parameters.Source;
        var destinationCode = request.Destination;
        var paramId = request.Parameter;

        // Uses the same defaults as the generic version: a 1500 ms total deadline, started before
        // the loop, and 2 attempts.
        var timings = request.GetDeviceTimingsOrDefault(DeviceTimings.Default);
        var timeout = request.GetTimeoutOrDefault(TimeSpan.FromMilliseconds(1500));
        var maxRetry = request.GetMaxRetryCountOrDefault(2);

        var requestInstance = new GetParamV2(
            source: new Author.GlobalConf.SourcePart(sourceCode),
            destination: new Author.GlobalConf.DestinationPart(destinationCode),
            paramId: paramId
        );

        var prepared = requestInstance.FromStruct(device: device);
        var responseQueue = device.Responses;

        var opTimeout = new OperationTimeout(timeout);
        for (var currentRetry = 0; currentRetry < maxRetry; currentRetry++)
        {
            if (ct.IsCancellationRequested) return new OperationCanceledException(ct);

            if (!opTimeout.IsInfinite && opTimeout.IsExpired)
                return new TimeoutException(string.Format(OperationTimeoutError, paramId));

            if (!device.Connected)
            {
                var reconnect = await device.LowLevelDevice.ReconnectAsync(cancellationToken: ct);
                if (currentRetry >= maxRetry && !reconnect)
                    return new InvalidOperationException(string.Format(ReconnectionError, paramId));

                if (!reconnect) continue;
            }

            var sendResult = await device.SendPreparedCommandAsync(prepared, timings.SendTimeout, ct);
            if (currentRetry >= maxRetry && !sendResult)
                return new InvalidOperationException(string.Format(SendError, paramId));

            if (!sendResult) continue;
            
            // If no response arrives within WaitResponseTimeout, another attempt is made with a
            // fresh send, as long as attempts and the deadline remain.
            var response = await responseQueue.WaitNextAsync(timings.WaitResponseTimeout, ct);
            
            if (currentRetry >= maxRetry && !sendResult)
                return new InvalidOperationException();
            
            if (response)
            {
                var responseAwaitBytes = response.Value.AsReadOnlySpan().SkipIglaXHeader();
                var responseAwait = new GetSetParamResponseParser(responseAwaitBytes);

                // A secured or missing parameter is reported immediately and is not retried.
                if (responseAwait.IsParamSecuredOrNotExist) return new InvalidOperationException(string.Format(ReceiveNextError, paramId));

                return new SettingReadResponse
                {
                    Access = responseAwait.AccessType,
                    Type = responseAwait.DataType,
                    Data = responseAwait.GetBytesLittleEndian()
                };
            }
        }

        // Reached when every attempt failed to reconnect, send or receive a response.
        return new InvalidOperationException("Maximum retry count reached; no data while processing Get/SetParam");
    }
}
