/*
 * Sends one prepared command to an IglaDevice and turns the reply into a Result, retrying when
 * connecting, sending, receiving or parsing fails. ExecuteAsync first reconnects under the
 * caller's token. It then runs up to MaxRetryCount attempts under a linked token that also fires
 * after the request's Timeout. Each attempt reconnects if needed, sends through
 * SendPreparedCommandAsync, waits on the device's Responses queue and passes the bytes to the
 * pipeline. A failed step pauses WaitBeforeNextTry and starts the next attempt, and errors and
 * cancellations come back as failed results instead of being thrown.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using IglaLib;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    /// <summary>
    /// Holds only the device, so every copy of the struct works on the same device; the retry state
    /// of each ExecuteAsync call lives in its locals.
    /// </summary>
    internal readonly struct DeviceOperation(IglaDevice device)
    {
        private readonly IglaDevice device = device;

        public async ValueTask<Result> ExecuteAsync<TPipeline, TArguments>(
            DORNEVAN.Transport.DeviceData deviceData,
            TPipeline pipeline,
            TArguments argument,
            CancellationToken cancellationToken)
            where TPipeline : IDeserailizationPipeline
            where TArguments : IDeviceRequest
        {
            // An already cancelled token returns at once, before any connection is made.
            if (cancellationToken.IsCancellationRequested)
                return new OperationCanceledException(cancellationToken);

            // This reconnect uses the caller's token only and runs before the timeout source
            // exists, so the request's Timeout does not bound it; if it fails, the call ends
            // without any retry.
            if (!await device.LowLevelDevice.ReconnectAsync(cancellationToken: cancellationToken))
                return new InvalidOperationException("Unable to connect to device");


            // A missing count means a single attempt, and with 0 or less the loop never runs, so
            // the final failure below is returned. Example: MaxRetryCount 3 allows three attempts,
            // and each failed attempt is followed by a WaitBeforeNextTry pause.
            var maxRetryCount = argument.MaxRetryCount ?? 1;
            var timeout = argument.Timeout;
            var deviceTimings = argument.DeviceTimings ?? DeviceTimings.Default;

            // The linked source is cancelled by the caller's token or, when Timeout is set, once
            // that span has passed. That one span covers all attempts and pauses together, not
            // each attempt on its own.
            using var linkedCTS = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            if (timeout.HasValue)
                linkedCTS.CancelAfter(timeout.Value);

            for (var currentRetry = 0; currentRetry < maxRetryCount; currentRetry++)
            {
                Result taskResult;
                // The device may drop between attempts, so every attempt checks Connected and
                // reconnects under the linked token.
                if (!device.Connected)
                {
                    var connectResult = await device
                        .LowLevelDevice
                        .ReconnectAsync(cancellationToken: linkedCTS.Token);

                    if (currentRetry >= maxRetryCount && !connectResult)
                        return new InvalidOperationException("Failed to connect to device", connectResult.Exception);

                    // A reconnect cancelled by the caller or by the timeout ends the call and is
                    // not counted as a failed attempt.
                    if (connectResult.ErrorIs<OperationCanceledException>())
                        return new OperationCanceledException("Operation cancelled while connecting to device", linkedCTS.Token);

                    if (!connectResult)
                    {
                        // The pause is wrapped as a Result, so cancellation during it is detected
                        // through ErrorIs and returned instead of thrown.
                        taskResult = await Task.Delay(deviceTimings.WaitBeforeNextTry, linkedCTS.Token).ToResult();
                        if (taskResult.ErrorIs<OperationCanceledException>())
                            return new OperationCanceledException("Operation cancelled while waiting after connection failure", linkedCTS.Token);

                        continue;
                    }
                }

                taskResult = await device.SendPreparedCommandAsync(deviceData, deviceTimings.SendTimeout, linkedCTS.Token);
                if (taskResult.IsFailed && currentRetry == maxRetryCount)
                    return new InvalidOperationException("Packet lost while sending data to device", taskResult.Exception);

                // A send cancelled by the caller or by the timeout returns its own exception
                // unchanged.
                if (taskResult.ErrorIs<OperationCanceledException>())
                    return taskResult.Exception!;

                if (taskResult.IsFailed)
                {
                    taskResult = await Task.Delay(deviceTimings.WaitBeforeNextTry, linkedCTS.Token).ToResult();
                    if (taskResult.ErrorIs<OperationCanceledException>())
                        return new OperationCanceledException("Operation cancelled while waiting after send failure", linkedCTS.Token);

                    continue;
                }

                // Waits up to WaitResponseTimeout for the next queued reply; no value means
                // nothing arrived in time, and this attempt is treated as a lost packet.
                var waitResult = await device
                    .Responses
                    .WaitNextAsync(deviceTimings.WaitResponseTimeout, linkedCTS.Token);

                if (currentRetry == maxRetryCount && !waitResult.HasValue)
                    return new InvalidOperationException("Packet lost while waiting for response from device");

                // Checks the caller's own token; the linked token, and with it the Timeout, is not
                // tested at this point.
                if (cancellationToken.IsCancellationRequested)
                    return new OperationCanceledException("Operation cancelled while waiting for response from device", linkedCTS.Token);

                if (!waitResult.HasValue)
                {
                    taskResult = await Task.Delay(deviceTimings.WaitBeforeNextTry, linkedCTS.Token).ToResult();
                    if (taskResult.ErrorIs<OperationCanceledException>())
                        return new OperationCanceledException("Operation cancelled while waiting after wait data failure", linkedCTS.Token);

                    continue;
                }

                // The reply bytes go to the pipeline as a span. A failed parse repeats the whole
                // attempt, resending the command, instead of waiting for another reply.
                var deserializationResult = pipeline.Deserialize((Span<byte>)waitResult.Value);

                if (currentRetry == maxRetryCount && !deserializationResult)
                    return new InvalidOperationException("Failed to deserialize input data after all retries");

                if (cancellationToken.IsCancellationRequested)
                    return new OperationCanceledException("Operation cancelled while deserializing response from device", linkedCTS.Token);

                if (deserializationResult.IsFailed)
                {
                    taskResult = await Task.Delay(deviceTimings.WaitBeforeNextTry, linkedCTS.Token).ToResult();
                    if (taskResult.ErrorIs<OperationCanceledException>())
                        return new OperationCanceledException("Operation cancelled while waiting after deserializing failure", linkedCTS.Token);

                    continue;
                }

                return deserializationResult;
            }

            // Reached when every attempt failed without being cancelled, or when the retry count
            // allowed no attempt at all.
            return new InvalidOperationException("Failed to get operation result from device after all retries or timeout");
        }
    }
}
