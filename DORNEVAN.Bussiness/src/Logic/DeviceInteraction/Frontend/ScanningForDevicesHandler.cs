/*
 * Handles a scanning request by stopping the discovery manager's current scan, then starting a new
 * scan on the requested interface and returning its result.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

internal sealed class ScanningForDevicesHandler(IglaDiscoveryManager discoveryManager)
    : IQueryHandler<ScanningForDevicesRequest, Result>
{
    private const double TimeoutAfterStoppingScanners = 250;

    private readonly IglaDiscoveryManager discoveryManager = discoveryManager
        ?? throw new ArgumentNullException(nameof(discoveryManager));

    public async ValueTask<Result> HandleAsync(ScanningForDevicesRequest request,
        CancellationToken ct = default)
    {
        // Awaited before starting, so the new scan begins only after the current one stops;
        // ForcedRestart passes through unchanged.
        await discoveryManager.StopScanningCurrent(request.ForcedRestart);
        // The linked source cancels whenever ct does, and is disposed once the awaited start
        // returns.
        using var localCTS = CancellationTokenSource.CreateLinkedTokenSource(ct);
        return await discoveryManager.StartScanningOnAsync(request.Interface, localCTS.Token);
    }
}
