/*
 * Asks a BLE device to switch into its bootloader, returning a Result.
 */
namespace DORNEVAN.Transport.RF.Extensions;

public interface IBleBootloaderSwitchExtension
{
    ValueTask<Common.Result> SwitchToBootloaderAsync(CancellationToken cancellationToken);
}
