/*
 * Discovery contracts: one provider picks a discoverer by device type, which runs discovery with
 * the given reload flags and returns a dispatcher discovery result; a second provider picks a name
 * discoverer for each device instance.
 */
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common;

using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines;

interface IDeviceDiscovererProvider
{
    IDeviceDiscoverer QueryFromDeviceType(DEVICE device);
}

interface IDeviceDiscoverer
{
    ValueTask<Result<DeviceDispatcherDiscover<IglaDevice>>> DiscoverDeviceAsync(IglaDevice device, DeviceReloadFlags flags, CancellationToken cancellationToken);
}

interface IDeviceNameDiscovererProvider
{
    IDeviceNameDiscoverer QueryFromDevice(IglaDevice device);
}

interface IDeviceNameDiscoverer
{
    ValueTask<Result> DiscoverAsync(IglaDevice device, CancellationToken cancellationToken);
}
