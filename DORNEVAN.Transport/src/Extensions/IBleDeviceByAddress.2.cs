/*
 * Finds a low-level device by matching a predicate against its name or its RF address, with the
 * outcome wrapped in a Result.
 */
using DORNEVAN.Common;
using JALTENIX.Peripheral.BLE;

namespace DORNEVAN.Transport.Extensions;

public interface IBleDeviceByAddress
{
    ValueTask<Result<ILowLevelDevice>> GetDeviceByNameAsync(Predicate<string> name, CancellationToken cancellationToken);
    ValueTask<Result<ILowLevelDevice>> GetDeviceByAddressAsync(Predicate<RFDeviceAddress> address,
        CancellationToken cancellationToken);
}
