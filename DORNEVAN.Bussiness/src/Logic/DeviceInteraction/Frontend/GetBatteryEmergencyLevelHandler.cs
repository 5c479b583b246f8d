/*
 * Reads the battery emergency level from the current session's device through its BLS service,
 * with a 5-second timeout. Each problem is returned as a failed Result: no session, no device, no
 * BLS support, or a failed read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Mediator;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Transport.Extensions;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

internal sealed class GetBatteryEmergencyLevelHandler
    : IQueryHandler<GetBatteryEmergencyLevelRequest, Result<BatteryEmergencyLevel>>
{
    private readonly IglaConnectionManager connectionManager;

    public GetBatteryEmergencyLevelHandler(IglaConnectionManager connectionManager)
    {
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    public async ValueTask<Result<BatteryEmergencyLevel>> HandleAsync(
        [NotNull] GetBatteryEmergencyLevelRequest request,
        CancellationToken cancellationToken)
    {
        var connectionResult = connectionManager.SessionFromCurrentDevice();
        
        if (connectionResult.IsFailed)
        {
            return Result.Error<BatteryEmergencyLevel>(connectionResult.Exception);
        }
        
        var session = connectionResult.Value;
        // Binds device only when the session has one; a null device becomes an
        // InvalidOperationException result.
        if (session.Device is not { } device)
        {
            return new InvalidOperationException("Unable to get device from current session");
        }
        
        // Only devices whose low-level connection implements the BLS service extension can answer;
        // others get NotSupportedException.
        if (device.LowLevelDevice is not IBleBlsServiceExtension blsServiceExtension)
        {
            return new NotSupportedException("Unable to get BLS service support in device");
        }

        var levelResult = await blsServiceExtension
                .GetEmergencyBatteryLevelAsync(TimeSpan.FromSeconds(5), cancellationToken)
                .FreeContext();

        // A failed read is wrapped in a new exception that keeps the service error as
        // InnerException; a success wraps the raw value in BatteryEmergencyLevel.
        return levelResult.IsFailed
            ? (Result<BatteryEmergencyLevel>)new Exception("Unable to get value from service", levelResult.Exception)
            : new BatteryEmergencyLevel(levelResult.Value);
    }
}
