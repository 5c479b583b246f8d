/*
 * Builds the platform flashing service for the device of the current session and passes it the
 * factory's mediator and connection manager.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;

internal sealed class PlatformXFlashingServiceFactory
{
    private readonly MediatorService mediator;
    private readonly IglaConnectionManager connectionManager;

    public PlatformXFlashingServiceFactory(MediatorService mediator,
        IglaConnectionManager connectionManager)
    {
        this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    public Result<BasePlatformXFlashingService> TryCreateService()
    {
        var sessionResult = connectionManager.SessionFromCurrentDevice();

        // If no session is available, its exception is passed on as the error result.
        if (!sessionResult)
        {
            return Result.Error<BasePlatformXFlashingService>(sessionResult.Exception);
        }

        // The CAN branch and the default branch both produce GenericPlatformXFlashingService, so
        // the interface type does not change the result.
        return sessionResult.Value.Device.LowLevelDevice.DeviceType switch
        {
            PHY_IFACE.IFACE_CAN => new GenericPlatformXFlashingService(mediator, connectionManager),
            _                  => new GenericPlatformXFlashingService(mediator, connectionManager)
        };
    }
}
