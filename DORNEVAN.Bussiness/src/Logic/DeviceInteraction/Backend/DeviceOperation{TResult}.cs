/*
 * Runs the same send, wait and parse retry loop as DeviceOperation, but its pipeline yields a
 * typed value, so ExecuteAsync returns Result<TResult> holding the parsed reply. It does not
 * connect before the loop. An attempt reconnects only when Connected is false, and that reconnect
 * already runs under the token linked to Timeout. Each failed step pauses WaitBeforeNextTry and
 * tries again, while cancellation by the caller or by the timeout ends the call. Failures are
 * returned as exceptions that convert implicitly to Result<TResult>.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    /// <summary>
    /// Keeps just the device reference; nothing else is shared between calls.
    /// </summary>
    internal readonly struct DeviceOperation<TResult> (IglaDevice device)
    {
        private readonly IglaDevice device = device;

        public async ValueTask<Result<TResult>> ExecuteAsync<TPipeline, TArguments>(
            DORNEVAN.Transport.DeviceData deviceData,
            TPipeline pipeline,
            TArguments argument,
            CancellationToken cancellationToken)
            where TPipeline : IDeserailizationPipeline<TResult>
            where TArguments : IDeviceRequest
        {
            // Returns the caller's cancellation before any retry settings are read.
            if (cancellationToken.IsCancellationRequested)
                return new OperationCanceledException(cancellationToken);

            // No count gives one attempt. Example: a count of 2 with both sends failing makes two
            // sends, pauses after each, and ends with the failure at the bottom.
            var maxRetryCount = argument.MaxRetryCount ?? 1;
            var timeout = argument.Timeout;
            var deviceTimings = argument.DeviceTimings ?? DeviceTimings.Default;

            // One timer bounds the whole operation, including every pause; when it fires, the next
            // awaited step sees the linked token as cancelled.
            using var linkedCTS = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            if (timeout.HasValue)
                linkedCTS.CancelAfter(timeout.Value);

            for (var currentRetry = 0; currentRetry < maxRetryCount; currentRetry++)
            {
                Result taskResult;
                // A disconnected device is reconnected inside the attempt, so the first attempt
                // can also be the first connection.
                if (!device.Connected)
                {
                    var connectResult = await device
                        .LowLevelDevice
                        .ReconnectAsync(cancellationToken: linkedCTS.Token);

                    if (currentRetry >= maxRetryCount && !connectResult)
                        return new InvalidOperationException("Failed to connect to device", connectResult.Exception);

                    // Cancellation while reconnecting ends the call instead of using up an
                    // attempt.
                    if (connectResult.ErrorIs<OperationCanceledException>())
                        return new OperationCanceledException("Operation cancelled while connecting to device", linkedCTS.Token);

                    if (!connectResult)
                    {
                        // The pause result is checked so that a timeout firing during the pause
                        // stops the loop immediately.
                        taskResult = await Task.Delay(deviceTimings.WaitBeforeNextTry, linkedCTS.Token).ToResult();
                        if (taskResult.ErrorIs<OperationCanceledException>())
                            return new OperationCanceledException("Operation cancelled while waiting after connection failure", linkedCTS.Token);

                        continue;
                    }
                }

                taskResult = await device.SendPreparedCommandAsync(deviceData, deviceTimings.SendTimeout, linkedCTS.Token);
                if (taskResult.IsFailed && currentRetry == maxRetryCount)
                    return new InvalidOperationException("Packet lost while sending data to device", taskResult.Exception);

                // A send cancelled through the linked token is passed back with its original
                // exception.
                if (taskResult.ErrorIs<OperationCanceledException>())
                    return taskResult.Exception!;

                if (taskResult.IsFailed)
                {
                    taskResult = await Task.Delay(deviceTimings.WaitBeforeNextTry, linkedCTS.Token).ToResult();
                    if (taskResult.ErrorIs<OperationCanceledException>())
                        return new OperationCanceledException("Operation cancelled while waiting after send failure", linkedCTS.Token);

                    continue;
                }

                // No value after WaitResponseTimeout counts as a lost reply and leads to a pause
                // and a resend.
                var waitResult = await device
                    .Responses
                    .WaitNextAsync(deviceTimings.WaitResponseTimeout, linkedCTS.Token);

                if (currentRetry == maxRetryCount && !waitResult.HasValue)
                    return new InvalidOperationException("Packet lost while waiting for response from device");

                // Only the caller's token is tested here; expiry of Timeout alone is not checked
                // at this point.
                if (cancellationToken.IsCancellationRequested)
                    return new OperationCanceledException("Operation cancelled while waiting for response from device", linkedCTS.Token);

                if (!waitResult.HasValue)
                {
                    taskResult = await Task.Delay(deviceTimings.WaitBeforeNextTry, linkedCTS.Token).ToResult();
                    if (taskResult.ErrorIs<OperationCanceledException>())
                        return new OperationCanceledException("Operation cancelled while waiting after wait data failure", linkedCTS.Token);

                    continue;
                }

                // The raw reply is parsed by the typed pipeline; failure repeats the attempt from
                // the send onward.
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

                // The parsed value is returned directly, already typed as Result<TResult>.
                return deserializationResult;
            }

            // Reached after the last attempt fails without cancellation, or immediately when the
            // count is 0 or less.
            return new InvalidOperationException("Failed to get operation result from device after all retries or timeout");
        }
    }
}
