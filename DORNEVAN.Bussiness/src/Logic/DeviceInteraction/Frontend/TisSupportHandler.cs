/*
 * Reports whether the current device can listen for tag information changes. It returns Ok only
 * when a session, its device, the BLE tag extension and that extension's listening support are all
 * present. Each missing step returns a failed Result with its own message.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Transport.RF.Extensions;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    /// <inheritdoc />
    internal sealed class TisSupportHandler : IQueryHandler<TisSupportRequest, Result>
    {
        private readonly IglaConnectionManager connectionManager;

        /// <summary>Construct TIS support handler</summary>
        /// <param name="connectionManager">Connection manager</param>
        public TisSupportHandler(IglaConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        /// <inheritdoc />
        public ValueTask<Result> HandleAsync(TisSupportRequest request, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled(cancellationToken);
            }
            var session = connectionManager.SessionFromCurrentDevice();
            if (!session)
            {
                return Result.Error(session.Exception);
            }
            var device = session.Value.Device;
            if (device is null)
            {
                return Result.InvalidOperation("Unable to get device from current session");
            }

            // The empty property pattern { } also rejects null, so a null low-level device ends
            // here too.
            if (device.LowLevelDevice is not IBleTagServiceExtension { } service)
            {
                return Result.InvalidOperation("Unable to get TIS service from device");
            }
            // Callers see success only as Ok. Every negative answer here is InvalidOperation, and
            // only a missing session returns the session's own error instead.
            return service.HasTagListeningSupport() ? Result.Ok() : Result.InvalidOperation("Unable to get listening support from device");
        }
    }
}
