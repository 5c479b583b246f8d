/*
 * Query for radio power, answered as a signed byte RSSI; Default is a shared instance.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class GetRadioPowerRequest : IQuery<Result<RadioPowerValue>>
{
    public static GetRadioPowerRequest Default { get; } = new();
}

public sealed record RadioPowerValue(sbyte Rssi);
