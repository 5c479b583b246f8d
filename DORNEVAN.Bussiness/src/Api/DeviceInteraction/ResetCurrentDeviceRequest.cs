/*
 * Value-type query carrying one raw int timeout; default(ResetCurrentDeviceRequest) has Timeout 0.
 */
using System.Runtime.InteropServices;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

[StructLayout(LayoutKind.Auto)]
public readonly struct ResetCurrentDeviceRequest : IQuery<Result>
{
    public readonly int Timeout;

    public ResetCurrentDeviceRequest(int timeout)
    {
        Timeout = timeout;
    }
}
