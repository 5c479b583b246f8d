/*
 * Finds a low-level device by testing each candidate's name or RF address against a
 * caller-supplied predicate, returning the found device inside a Result.
 */
namespace DORNEVAN.Transport.Extensions;

using System;
using System.Threading;
using System.Threading.Tasks;
using Common;
using JALTENIX.Peripheral.BLE;

public interface IBleDeviceByAddress
{
    ValueTask<Result<ILowLevelDevice>> GetDeviceByNameAsync(Predicate<string> name, CancellationToken cancellationToken);
    ValueTask<Result<ILowLevelDevice>> GetDeviceByAddressAsync(Predicate<RFDeviceAddress> address, CancellationToken cancellationToken);
}
