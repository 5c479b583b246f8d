/*
 * Reloads information for the connection manager's current usable device by re-running discovery
 * on it with the request's flags. Unlike the session-based handlers, this one reads
 * CurrentUsableDevice directly. Both cancellation and a missing device are returned as exceptions
 * converted to error results.
 */
using System;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

using Api = DORNEVAN.Bussiness.Api.DeviceInteraction;

internal sealed class DeviceReloadInfoHandler : IQueryHandler<Api.DeviceReloadInfoRequest, Result>
{
    private readonly IglaConnectionManager connectionManager;
    private readonly IglaDiscoveryManager discoveryManager;

    public DeviceReloadInfoHandler(IglaConnectionManager connectionManager, IglaDiscoveryManager discoveryManager)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        this.discoveryManager = discoveryManager ?? throw new ArgumentNullException(nameof(discoveryManager));
    }

    public async ValueTask<Result> HandleAsync(Api.DeviceReloadInfoRequest request, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        var device = this.connectionManager.CurrentUsableDevice;
        if (device is null)
        {
            // Returning the exception converts to an error Result; nothing is thrown here.
            return new NullReferenceException("Unable to get current device, because it's not set");
        }

        // The discovery result is returned as the handler's result. The token is passed on so a
        // cancel can reach the discovery run itself.
        return await this.discoveryManager.RunDiscoverDeviceAsync(device, request.Flags, false, false, cancellationToken);
    }
}
