/*
 * Typed form of the parameter write. The struct value in request.Data is turned into bytes through
 * Payload.Bytes and FixedPayload and appended to a SetParamV2 header. It is then sent in the same
 * retry loop with reconnects, using a 1500 ms overall timeout and two attempts as defaults.
 * GetSetParamResponseParser decodes the reply, and its data is deserialized back into T.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Extensions;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.I18N;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP;

internal readonly struct SettingWriteUIMPCommand<T>(IglaDevice device) : IProtocolCommandWithParameters<SettingWriteRequest<T>, GenericCommandParameters, SettingWriteResponse<T>>
    where T : struct
{
    private const string OperationTimeoutError = "Timeout while processing [{0}] Get/SetParam request";
    private const string ReconnectionError = "Unable to establish connection to send [{0}] Get/SetParam data";
    private const string SendError = "Unable to send [{0}] SetParam data to device";
    private const string ReceiveNextError = "Unable to receive data from device while waiting for [{0}] Get/SetParam";

    private readonly IglaDevice device = device;

    public async ValueTask<Result<SettingWriteResponse<T>>> ExecuteAsync(SettingWriteRequest<T> request, GenericCommandParameters parameters, CancellationToken ct)
    {
        try
        {
            if (ct.IsCancellationRequested)
            {
                return new OperationCanceledException(ct);
            }

            // Unlike the untyped command, no empty-payload check is made here.
            var source = parameters.Source;
            var destination = request.Destination;
            var id = request.Parameter;

            var tm = request.GetDeviceTimingsOrDefault(DeviceTimings.Default);
            var maxTimeout = request.GetTimeoutOrDefault(TimeSpan.FromMilliseconds(1500));
            var retry = request.GetMaxRetryCountOrDefault(2);

            var p = new FixedPayload(Payload.Bytes(request.Data));
            var pCmdHeader = new SetParamV2(new SourcePart(source), new DestinationPart(destination), id);
            // The payload is read as a span once, and the prepared command is reused by every
            // attempt.
            var pCmd = PrepareCommand.FromStructAndAdditionalData(device, pCmdHeader, p.AsReadOnlySpan());

            var responseQueue = device.Responses;
            var timeout = new OperationTimeout(maxTimeout);

            for (var i = 0; i < retry; i++)
            {
                if (ct.IsCancellationRequested)
                {
                    return new OperationCanceledException(ct);
                }

                // Checked only before an attempt; an attempt that starts before expiry finishes
                // its send and wait.
                if (!timeout.IsInfinite && timeout.IsExpired)
                {
                    return new TimeoutException(string.Format(OperationTimeoutError, id));
                }

                // When the device is disconnected, a failed reconnect skips straight to the next
                // attempt and uses up one retry.
                if (!device.Connected)
                {
                    var reconnectResult = await device.LowLevelDevice.ReconnectAsync(false, ct);
                    if (i >= retry && !reconnectResult)
                    {
                        return new InvalidOperationException(string.Format(ReconnectionError, id));
                    }

                    if (!reconnectResult)
                    {
                        continue;
                    }
                }

                var sendResult = await device.SendPreparedCommandAsync(pCmd, tm.SendTimeout, ct);
                if (!sendResult && i >= retry)
                {
                    return new InvalidOperationException(string.Format(SendError, id));
                }

                // A failed send also consumes an attempt without waiting for a response.
                if (!sendResult)
                {
                    continue;
                }

                // This wait uses the per-response timeout from tm, which is separate from the
                // overall timeout.
                var response = await responseQueue.WaitNextAsync(tm.WaitResponseTimeout, ct);
                if (!sendResult && i >= retry)
                {
                    return new InvalidOperationException();
                }

                // An empty wait falls through to the next attempt; with retry 2, two empty waits
                // lead to the final error below.
                if (response)
                {
                    var input = response.Value.AsReadOnlySpan().SkipIglaXHeader();
                    var parser = new GetSetParamResponseParser(input);

                    if (parser.IsParamSecuredOrNotExist)
                    {
                        return new InvalidOperationException(string.Format(ReceiveNextError, id));
                    }

                    // Data comes from GetDeserializedData<T>, so it is typed by the caller's T
                    // rather than checked against parser.DataType here.
                    return new SettingWriteResponse<T>
                    {
                        Access = parser.AccessType,
                        Type = parser.DataType,
                        Data = parser.GetDeserializedData<T>()
                    };
                }
            }

            return new InvalidOperationException("Maximum retry count reached; no data while processing Get/SetParam");
        }
        catch (Exception e)
        {
            // Exceptions from any step, cancellation included, are handed back as the failed
            // Result.
            return e;
        }
    }
}
