/*
 * Reads and writes a device's emergency battery level as one byte, each call bounded by a timeout
 * and a cancellation token.
 */
namespace DORNEVAN.Transport.Extensions;

using System;
using System.Threading;
using System.Threading.Tasks;
using Common;

public interface IBleBlsServiceExtension
{
    ValueTask<Result<byte>> GetEmergencyBatteryLevelAsync(TimeSpan timeout, CancellationToken ct);
    ValueTask<Result> SettEmergencyBatteryLevelAsync(byte level, TimeSpan timeout, CancellationToken ct);
}
