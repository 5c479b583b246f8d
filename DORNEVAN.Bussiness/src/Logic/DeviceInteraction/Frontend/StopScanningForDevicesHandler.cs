/*
 * Stops the device scan in progress through the discovery manager. If the token is already
 * cancelled, a cancelled Result comes back without touching the manager.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    /// <inheritdoc />
    internal sealed class StopScanningForDevicesHandler : IQueryHandler<StopScanningForDevicesRequest, Result>
    {
        private readonly IglaDiscoveryManager discoveryManager;

        /// <summary>Construct stop scanning for devices handler</summary>
        /// <param name="discoveryManager">Interaction handler</param>
        public StopScanningForDevicesHandler(IglaDiscoveryManager discoveryManager)
        {
            this.discoveryManager = discoveryManager ?? throw new ArgumentNullException(nameof(discoveryManager));
        }

        /// <inheritdoc />
        public ValueTask<Result> HandleAsync([NotNull] StopScanningForDevicesRequest request, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled(cancellationToken);
            }

            // The manager's Result is returned as is. Nothing from the request affects the call,
            // and false is the only argument passed.
            return discoveryManager.StopScanningCurrent(false);
        }
    }
}
