/*
 * Resolves the requested address to a discovered device, makes that device the connection
 * manager's current device, and then opens a low-level connection if the swap left it
 * disconnected. Cancellation is checked once at entry. The swap call is not given the token, but
 * the later connect call is.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

using Api = DORNEVAN.Bussiness.Api.DeviceInteraction;
using Common = DORNEVAN.Common;

internal sealed class AttachToDeviceHandler : IQueryHandler<Api.AttachToDeviceRequest, Common.Result>
{
    private readonly IglaConnectionManager connectionManager;
    private readonly IglaDiscoveryManager discoveryManager;
    private readonly ILogger<AttachToDeviceHandler> logger;

    public AttachToDeviceHandler(
        IglaConnectionManager connectionManager,
        IglaDiscoveryManager discoveryManager,
        ILogger<AttachToDeviceHandler> logger)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        this.discoveryManager = discoveryManager ?? throw new ArgumentNullException(nameof(discoveryManager));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async ValueTask<Common.Result> HandleAsync(Api.AttachToDeviceRequest request, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Common.Result.Cancelled(cancellationToken);
        }

        // A null lookup means the address is unknown to discovery, so the request ends with an
        // invalid-operation result before the current device is touched.
        var device = this.discoveryManager.GetDeviceByAddress(request.Address);
        if (device is null)
        {
            return Common.Result.InvalidOperation("Unable to get device by address");
        }

        this.logger.ZeroLogDebug("Switching to device with [{0}] address", device.LowLevelDevice.Address);

        var swapResult = await this.connectionManager.SwapDeviceAsync(device);
        // A failed swap is returned as-is. A successful swap onto a device that already reports
        // Connected also ends here, so ConnectAsync runs only for a successful swap onto a
        // disconnected device.
        if (!swapResult.IsSuccess || device.Connected)
        {
            return swapResult;
        }

        // The connect result becomes the handler's result, and this method does not undo the swap
        // when the connect fails.
        var connectResult = await device.LowLevelDevice.ConnectAsync(cancellationToken).ConfigureAwait(false);
        return connectResult;
    }
}
