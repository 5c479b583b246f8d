/*
 * Reads and writes a device's emergency battery level as a byte, each call bounded by timeout and
 * cancellation.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Transport.Extensions;

public interface IBleBlsServiceExtension
{
    ValueTask<Result<byte>> GetEmergencyBatteryLevelAsync(TimeSpan timeout, CancellationToken ct);
    ValueTask<Result> SettEmergencyBatteryLevelAsync(byte level, TimeSpan timeout, CancellationToken ct);
}
