/*
 * Query that asks for device info to be reloaded as its flags select, declared as a readonly
 * struct whose field layout the runtime may arrange.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

[StructLayout(LayoutKind.Auto)]
public readonly struct DeviceReloadInfoRequest :
    IQuery<Result>
{
    public readonly DeviceReloadFlags Flags;

    public DeviceReloadInfoRequest(DeviceReloadFlags flags)
    {
        Flags = flags;
    }
}
