/*
 * Starts or stops forwarding tag information changes from the current device. On Start it
 * subscribes to the BLE tag extension's TagInformationChanged events, wraps each one in a
 * TagInformationServiceNotification for the injected handler, and then asks the device to start
 * listening. On Stop it drops that subscription and asks the device to stop. The subscription is
 * held in a field, so Stop only undoes a Start made on the same handler instance.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Transport.RF.Extensions;
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    /// <inheritdoc />
    internal sealed class TisListeningHandler : IQueryHandler<TisListeningRequest, Result>
    {
        private readonly IglaConnectionManager connectionManager;

        /// <summary>
        /// Subscription from the last Start; null before any Start and after Stop.
        /// </summary>
        private IDisposable? disposable;

        private readonly INotificationHandler<TagInformationServiceNotification> notificationHandler;

        public TisListeningHandler([DisallowNull] IglaConnectionManager connectionManager, [DisallowNull] INotificationHandler<TagInformationServiceNotification> notificationHandler)
        {
            this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            this.notificationHandler = notificationHandler ?? throw new ArgumentNullException(nameof(notificationHandler));
        }

        /// <inheritdoc />
        public async ValueTask<Result> HandleAsync([NotNull] TisListeningRequest request, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new OperationCanceledException(cancellationToken);
            }
            var session = connectionManager.SessionFromCurrentDevice();
            if (!session)
            {
                return Result.Error(session.Exception);
            }
            var device = session.Value.Device;
            if (device is null)
            {
                return new InvalidOperationException("Unable to get device from current session");
            }

            if (device.LowLevelDevice is IBleTagServiceExtension { } service)
            {
                if (service.HasTagListeningSupport())
                {
                    switch (request.Status)
                    {
                        case TisListening.Start:
                            {
                                // ??= subscribes only when no subscription is held, so repeated
                                // Start requests do not deliver each event twice. The subscription
                                // is made before listening starts and stays in place even if
                                // starting fails.
                                disposable ??= service.TagInformationChanged.SubscribeAsync(async (e, ct) =>
                                {
                                    await notificationHandler.HandleAsync(new TagInformationServiceNotification(e.Number, e.Rssi, e.Battery, e.TagType), ct);
                                });

                                return await service.StartListenTagChangesAsync(cancellationToken).FreeContext();
                            }
                        case TisListening.Stop:
                            {
                                // Disposing before the device call ends forwarding even if
                                // stopping on the device fails; StopListenTagChangesAsync takes no
                                // token.
                                disposable?.Dispose();
                                disposable = null;
                                return await service.StopListenTagChangesAsync().FreeContext();
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
            }
            // Reached for a device without the tag extension, a device without listening support,
            // or a Status other than Start or Stop; all three give the same InvalidOperation
            // error.
            return new InvalidOperationException("Unable to get BLE tag service from device");
        }
    }
}
