using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Mediator;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    internal class IgnoreButtonHandler : IQueryHandler<IgnoreButtonRequest, IgnoreButtonResponse>
    {
        private readonly IglaConnectionManager connectionManager;

        public IgnoreButtonHandler(IglaConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        /// <summary>
        /// Every mode takes its session from whichever device is current when the call is made, so
        /// a device change between two requests sends them to different sessions.
        /// </summary>
        public async ValueTask<IgnoreButtonResponse> HandleAsync(IgnoreButtonRequest request, CancellationToken ct)
        {
            var sessionResult = connectionManager.SessionFromCurrentDevice();
            if (!sessionResult)
                return new IgnoreButtonResponse(IgnoreModeStatus.Error, default(IgnoreModeSupplement), 0);
            var session = sessionResult.Value;
            var arguments = new CommandArguments { DeviceTimings = DeviceTimings.Default };

            switch (request.Mode)
            {
                case IgnoreButtonMode.Clear:
                {
                    var result = ToStatus(await session.IgnoreButtonClearAsync(arguments, ct));
                    // Clear, Deactivation and Status return only the session result, with a
                    // default supplement and a zero third field; only Activation hands back the
                    // learning timeout the session reads from the device.
                    return new IgnoreButtonResponse(result, default(IgnoreModeSupplement), 0);
                }
                case IgnoreButtonMode.Activation:
                {
                    var result = await session.IgnoreButtonStartAsync(arguments, ct);
                    return result
                        ? new IgnoreButtonResponse(IgnoreModeStatus.Success, IgnoreModeSupplement.HasTimeout, result.Value)
                        : new IgnoreButtonResponse(ToStatus(result.Exception), default(IgnoreModeSupplement), 0);
                }
                case IgnoreButtonMode.Deactivation:
                {
                    var result = ToStatus(await session.IgnoreButtonStopAsync(arguments, ct));
                    return new IgnoreButtonResponse(result, default(IgnoreModeSupplement), 0);
                }
                case IgnoreButtonMode.Status:
                {
                    var result = ToStatus(await session.IgnoreButtonStatusAsync(arguments, ct));
                    return new IgnoreButtonResponse(result, default(IgnoreModeSupplement), 0);
                }
                // A mode outside the four handled values fails loudly instead of returning an
                // empty response.
                default:
                    throw new InvalidOperationException("Unknown request type");
            }
        }

        private static IgnoreModeStatus ToStatus(Result result) => result ? IgnoreModeStatus.Success : ToStatus(result.Exception);

        private static IgnoreModeStatus ToStatus(Exception? exception) => exception switch
        {
            OperationCanceledException => IgnoreModeStatus.Cancelled,
            NotSupportedException => IgnoreModeStatus.NotSupported,
            _ => IgnoreModeStatus.Error,
        };
    }
}
