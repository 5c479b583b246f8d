/*
 * Query carrying a signed byte Rssi, limited to -128 through 127 and unchecked here.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class SetRadioPowerRequest : IQuery<Result>
{
    public sbyte Rssi { get; }

    public SetRadioPowerRequest(sbyte rssi)
    {
        Rssi = rssi;
    }
}
