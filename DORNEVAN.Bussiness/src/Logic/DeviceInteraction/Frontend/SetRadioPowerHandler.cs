/*
 * Sets the desired radio power of the current device by passing the request's Rssi value to the
 * low-level device's SLS extension with a five-second timeout. A missing session, device or
 * extension each ends the call with its own failed Result.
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
    internal sealed class SetRadioPowerHandler : IQueryHandler<SetRadioPowerRequest, Result>
    {
        private readonly IglaConnectionManager connectionManager;

        /// <summary>Construct Sets desired radio power handler</summary>
        /// <param name="connectionManager">Connection manager</param>
        public SetRadioPowerHandler(IglaConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        /// <inheritdoc />
        public ValueTask<Result> HandleAsync([NotNull] SetRadioPowerRequest request, CancellationToken cancellationToken)
        {
            // There is no early cancellation check here; the token only reaches
            // SetRadioPowerAsync.
            Result<IglaSession> session = connectionManager.SessionFromCurrentDevice();
            if (!session)
            {
                return Result.Error(session.Exception);
            }

            // A session can come back with no device, and that case is reported as
            // InvalidOperation rather than NotSupported.
            IglaDevice? device = session.Value.Device;
            if (device is null)
            {
                return Result.InvalidOperation("Unable to get device from current session");
            }

            // A device without the SLS extension gives a NotSupported result.
            if (device.LowLevelDevice is not IBleSlsServiceExtension ext)
            {
                return Result.NotSupported("Unable to get SLS service support in device");
            }

            // The extension's ValueTask is passed through without awaiting, so its Result reaches
            // the caller as produced.
            return ext.SetRadioPowerAsync(request.Rssi, TimeSpan.FromSeconds(5), cancellationToken);
        }
    }
}
