/*
 * Writes one device parameter and returns the device's reply. The raw request bytes are appended
 * to a SetParamV2 header and sent in a retry loop that reconnects when the device is disconnected.
 * GetSetParamResponseParser decodes the reply into access type, data type and little-endian bytes.
 * When the request supplies none, default timings, a 1500 ms overall timeout and a retry count of
 * 2 are used. Failures, including thrown exceptions, come back inside the Result.
 */
using System.Runtime.InteropServices;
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

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP;

[StructLayout(LayoutKind.Auto)]
internal readonly struct SettingWriteUIMPCommand(IglaDevice device) : IProtocolCommandWithParameters<SettingWriteRequest, GenericCommandParameters, SettingWriteResponse>
{
    private const string OperationTimeoutError = "Timeout while processing [{0}] Get/SetParam request";
    private const string ReconnectionError = "Unable to establish connection to send [{0}] Get/SetParam data";
    private const string SendError = "Unable to send [{0}] SetParam data to device";
    private const string ReceiveNextError = "Unable to receive data from device while waiting for [{0}] Get/SetParam";

    private readonly IglaDevice device = device;

    public async ValueTask<Result<SettingWriteResponse>> ExecuteAsync(SettingWriteRequest request, GenericCommandParameters parameters, CancellationToken ct)
    {
        try
        {
            if (ct.IsCancellationRequested)
            {
                return new OperationCanceledException(ct);
            }

            var p = request.Data;
            // A zero-length payload is rejected before anything is prepared or sent.
            if (p is { Length: 0 })
            {
                return new InvalidOperationException("Unable to write empty data to device");
            }

            var source = parameters.Source;
            // The destination comes from the request; only the source is taken from the shared
            // parameters.
            var destination = request.Destination;
            var id = request.Parameter;

            var tm = request.GetDeviceTimingsOrDefault(DeviceTimings.Default);
            var maxTimeout = request.GetTimeoutOrDefault(TimeSpan.FromMilliseconds(1500));
            var retry = request.GetMaxRetryCountOrDefault(2);

            var pCmdHeader = new SetParamV2(new SourcePart(source), new DestinationPart(destination), id);
            // The command is prepared once outside the loop, so every attempt sends the same
            // bytes.
            var pCmd = PrepareCommand.FromStructAndAdditionalData(device, pCmdHeader, p);

            var responseQueue = device.Responses;
            // The overall timeout is checked only at the top of each attempt, so a send or wait
            // already under way can run past it. With the 1500 ms default, an attempt starting at
            // 1400 ms still proceeds.
            var timeout = new OperationTimeout(maxTimeout);

            // Each pass is one attempt. A failed reconnect, a failed send or an empty wait moves
            // on to the next one, so the default retry of 2 allows at most two sends before the
            // final error.
            for (var i = 0; i < retry; i++)
            {
                if (ct.IsCancellationRequested)
                {
                    return new OperationCanceledException(ct);
                }

                if (!timeout.IsInfinite && timeout.IsExpired)
                {
                    return new TimeoutException(string.Format(OperationTimeoutError, id));
                }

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

                if (!sendResult)
                {
                    continue;
                }

                // The next item in the device's response queue is taken as the reply; nothing here
                // matches it to id.
                var response = await responseQueue.WaitNextAsync(tm.WaitResponseTimeout, ct);
                if (!sendResult && i >= retry)
                {
                    return new InvalidOperationException();
                }

                if (response)
                {
                    var input = response.Value.AsReadOnlySpan().SkipIglaXHeader();
                    var parser = new GetSetParamResponseParser(input);

                    // A parameter reported as secured or absent ends the call at once with an
                    // error instead of retrying.
                    if (parser.IsParamSecuredOrNotExist)
                    {
                        return new InvalidOperationException(string.Format(ReceiveNextError, id));
                    }

                    return new SettingWriteResponse
                    {
                        Access = parser.AccessType,
                        Type = parser.DataType,
                        Data = parser.GetBytesLittleEndian()
                    };
                }
            }

            // Reached when every attempt ended without a usable reply.
            return new InvalidOperationException("Maximum retry count reached; no data while processing Get/SetParam");
        }
        catch (Exception e)
        {
            // Any exception, including a cancellation thrown from an awaited call, is returned as
            // the Result's failure.
            return e;
        }
    }
}
