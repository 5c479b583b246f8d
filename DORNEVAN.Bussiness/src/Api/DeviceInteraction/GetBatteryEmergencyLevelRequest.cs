/*
 * Parameterless query for the battery emergency level, answered as a single byte in a record;
 * Default is a shared instance.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class GetBatteryEmergencyLevelRequest : IQuery<Result<BatteryEmergencyLevel>>
{
    public static GetBatteryEmergencyLevelRequest Default { get; } = new();
}

public sealed record BatteryEmergencyLevel(byte Level);
