/*
 * Chooses the legacy flashing service for the device of the current session. A CAN interface gets
 * CanLegacyFlashingService and any other interface gets GenericLegacyFlashingService, and both
 * share the factory's mediator and connection manager.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;

/// <summary>
/// Фабрика для создания подходящего сервиса прошивки в зависимости от типа интерфейса устройства
/// </summary>
internal sealed class LegacyFlashingServiceFactory
{
    private readonly MediatorService mediator;
    private readonly IglaConnectionManager connectionManager;

    public LegacyFlashingServiceFactory(MediatorService mediator, IglaConnectionManager connectionManager)
    {
        this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    /// <summary>
    /// Создает подходящий сервис прошивки для сессии текущего устройства
    /// </summary>
    public Result<BaseLegacyFlashingService> TryCreateService()
    {
        var sessionResult = connectionManager.SessionFromCurrentDevice();

        // Without a current session no service is built, and the exception from the session lookup
        // is returned as the error.
        if (!sessionResult)
        {
            return Result.Error<BaseLegacyFlashingService>(sessionResult.Exception);
        }

        // A new service instance is created on every call.
        return sessionResult.Value.Device.LowLevelDevice.DeviceType switch
        {
            PHY_IFACE.IFACE_CAN => new CanLegacyFlashingService(mediator, connectionManager),
            _ => new GenericLegacyFlashingService(mediator, connectionManager)
        };
    }
}
