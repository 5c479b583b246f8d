/*
 * Asks the device to switch into its bootloader, cancellable through the token.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Transport.RF.Extensions;

public interface IBleBootloaderSwitchExtension
{
    ValueTask<Result> SwitchToBootloaderAsync(CancellationToken cancellationToken);
}
