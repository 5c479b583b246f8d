/*
 * Determines the CAN bus speed a device uses, reporting success or failure as a Result.
 */
namespace DORNEVAN.Transport.Extensions;

public interface ICanDeviceSpeedExtension
{
    ValueTask<Common.Result> DiscoverCanSpeedAsync(CancellationToken cancellationToken);
}
