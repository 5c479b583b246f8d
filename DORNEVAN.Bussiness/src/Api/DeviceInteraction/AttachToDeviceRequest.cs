/*
 * Mediator query to attach to a device over an interface at a hardware address, answered with a
 * plain Result; also holds AutostartDataResponse, the flags, id and in and out byte lists an
 * autostart data query returns.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;
using System.Net.NetworkInformation;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class AttachToDeviceRequest : IQuery<Result>
{
    public PhysicalAddress Address { get; }

    public PHY_IFACE Interface { get; }

    public AttachToDeviceRequest(
        PHY_IFACE iface,
        PhysicalAddress address)
    {
        // A null address throws here, so any handler can rely on Address being set; the interface
        // value is taken as given.
        Address = address ?? throw new ArgumentNullException(nameof(address));
        Interface = iface;
    }
}

public sealed class AutostartDataResponse
{
    public readonly AutostartDataFlags Flags;
    public readonly uint Id;
    public IReadOnlyList<byte> In;
    public IReadOnlyList<byte> Out;

    public AutostartDataResponse(AutostartDataFlags flags, uint id, IReadOnlyList<byte> @in, IReadOnlyList<byte> @out)
    {
        Flags = flags;
        Id = id;
        In = @in;
        Out = @out;
    }
}
