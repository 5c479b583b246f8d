/*
 * Query carrying one battery level as a byte, so the level is limited to 0 through 255 with no
 * further check.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class SetBatteryEmergencyLevelRequest : IQuery<Result>
{
    public byte BatteryLevel { get; }

    public SetBatteryEmergencyLevelRequest(byte batteryLevel)
    {
        BatteryLevel = batteryLevel;
    }
}
