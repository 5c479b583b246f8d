/*
 * Empty value query; StopCurrent equals default(StopScanningForDevicesRequest), so either can be
 * sent.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public readonly struct StopScanningForDevicesRequest : IQuery<Result>
{
    public static StopScanningForDevicesRequest StopCurrent { get; } = new StopScanningForDevicesRequest();
}
