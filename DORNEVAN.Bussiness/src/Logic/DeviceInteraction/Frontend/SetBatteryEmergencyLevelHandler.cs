/*
 * Sets a device's emergency battery level on request. It stops early on a cancelled token, takes
 * the current device's session from the connection manager, and passes the level to the low-level
 * device's BLS extension with a five-second timeout. Each early exit returns a failed Result
 * instead of throwing.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Transport.Extensions;
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    /// <inheritdoc />
    internal sealed class SetBatteryEmergencyLevelHandler : IQueryHandler<SetBatteryEmergencyLevelRequest, Result>
    {
        private readonly IglaConnectionManager connectionManager;

        /// <summary>Construct Battery Emergency Level handler</summary>
        /// <param name="connectionManager">Connection manager</param>
        public SetBatteryEmergencyLevelHandler(IglaConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        /// <inheritdoc />
        public ValueTask<Result> HandleAsync([NotNull] SetBatteryEmergencyLevelRequest request, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled(cancellationToken);
            }

            var session = connectionManager.SessionFromCurrentDevice();
            if(!session)
            {
                return Result.Error(session.Exception);
            }

            // The `as` cast yields null when the low-level device lacks the BLS extension, and the
            // next check turns that into a NotSupported result rather than an exception.
            var bleService = (session.Value.Device.LowLevelDevice as IBleBlsServiceExtension);
            if(bleService is null)
            {
                return Result.NotSupported("Unable to get BLS service support in device");
            }

            // The extension's ValueTask is returned directly without an await, so whatever Result
            // it produces goes to the caller unchanged.
            return bleService.SettEmergencyBatteryLevelAsync(request.BatteryLevel, TimeSpan.FromSeconds(5), cancellationToken);
        }
    }
}
