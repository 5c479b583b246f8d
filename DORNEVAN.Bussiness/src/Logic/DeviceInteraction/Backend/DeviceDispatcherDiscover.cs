/*
 * Holds a discovered device together with its discovery status as one immutable value. The
 * constructor throws ArgumentNullException for a null device, but a default instance skips the
 * constructor and holds no device.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

[StructLayout(LayoutKind.Auto)]
internal readonly struct DeviceDispatcherDiscover<TDevice>
{
    public readonly TDevice ResultingDevice;
    public readonly DeviceDispatcherDiscoverStatus Status;

    public DeviceDispatcherDiscover(TDevice resultingDevice, DeviceDispatcherDiscoverStatus status)
    {
        ArgumentNullException.ThrowIfNull(resultingDevice);
        ResultingDevice = resultingDevice;
        Status = status;
    }
}
