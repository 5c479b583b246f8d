/*
 * Immutable value query naming the physical interface to scan and whether to force a restart;
 * default(ScanningForDevicesRequest) holds the zero PHY_IFACE value and false.
 */
using System.Runtime.InteropServices;
using Author.GlobalConf;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

[StructLayout(LayoutKind.Auto)]
public readonly struct ScanningForDevicesRequest : IQuery<Result>
{
    public readonly PHY_IFACE Interface;
    public readonly bool ForcedRestart;


    public ScanningForDevicesRequest(PHY_IFACE iface, bool forcedRestart)
    {
        Interface = iface;
        ForcedRestart = forcedRestart;
    }
}
