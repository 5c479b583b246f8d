/*
 * ReconnectAsync optionally disconnects first, returns an OperationCanceledException as the Result
 * if the token is signaled, and otherwise connects only when the device is not already connected,
 * returning Ok if it is.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;

namespace DORNEVAN.Transport;

public static class LowLevelDeviceExtensions
{
    public static async ValueTask<Result> ReconnectAsync(this ILowLevelDevice self, bool forceReconnect = false, CancellationToken cancellationToken = default)
    {
        if (forceReconnect) await self.DisconnectAsync();
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException("Reconnection procedure has been cancelled", cancellationToken);
        }
        return self.IsConnected ? Result.Ok() : await self.ConnectAsync(cancellationToken);
    }
}
