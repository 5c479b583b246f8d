/*
 * Sends a prepared command to an IglaDevice without waiting for any reply, retrying failed
 * connects and sends. Timings and the retry count come from the request, falling back to
 * DeviceTimings.Default and 2. There is no overall timeout, only the caller's token. The first
 * successful SendPreparedCommandAsync ends the call with that result.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using System;
using System.Threading.Tasks;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal readonly struct DeviceSendOperation(IglaDevice device)
    {
        public async ValueTask<Result> ExecuteAsync<TArguments>(
            DORNEVAN.Transport.DeviceData deviceData,
            TArguments argument,
            CancellationToken cancellationToken)
            where TArguments : IDeviceRequest
        {
            var deviceTimings = argument.GetDeviceTimingsOrDefault(DeviceTimings.Default);
            var maxRetryCount = argument.GetMaxRetryCountOrDefault(2);

            // Example: with the default count of 2 and both sends failing, each failure pauses
            // WaitBeforeNextTry, then the loop ends with the generic failure at the bottom.
            for (var retry = 0; retry < maxRetryCount; retry++)
            {
                if (!device.Connected)
                {
                    // A cancelled reconnect returns its own exception; FreeContext applies to this
                    // await only.
                    var connectResult = await device.LowLevelDevice.ReconnectAsync(cancellationToken: cancellationToken).FreeContext();
                    if (connectResult.ErrorIs<OperationCanceledException>())
                        return connectResult.Exception!;

                    if (connectResult.IsFailed && retry == maxRetryCount)
                        return new InvalidOperationException("Packet lost while trying to connect to device", connectResult.Exception!);

                    if (connectResult.IsFailed)
                    {
                        await Task.Delay(deviceTimings.WaitBeforeNextTry, cancellationToken).ToResult();
                        continue;
                    }
                }

                var pushResult = await device.SendPreparedCommandAsync(deviceData, deviceTimings.SendTimeout, cancellationToken);
                if (pushResult.ErrorIs<OperationCanceledException>())
                    return pushResult.Exception!;

                if (pushResult.IsFailed && retry == maxRetryCount)
                    return new InvalidOperationException("Packet lost while trying to send data to device", pushResult.Exception!);

                // Only the push is awaited, so success means the bytes were sent and does not
                // depend on any reply.
                if (pushResult.IsSuccess)
                    return pushResult;

                // After a failed send, pause before the next attempt; cancellation during the
                // pause ends the call.
                var waitTask = Task.Delay(deviceTimings.WaitBeforeNextTry, cancellationToken).ToResult();

                var result = await waitTask;
                if (result.ErrorIs<OperationCanceledException>())
                    return new OperationCanceledException("Operation cancelled while waiting after connection failure", cancellationToken);
            }

            // Reached when no attempt managed a successful send and none was cancelled.
            return new InvalidOperationException("Unable to send data to device");
        }
    }
}
