/*
 * Gets and sets the device's radio power as a signed byte, each call bounded by a timeout.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Transport.Extensions;

public interface IBleSlsServiceExtension
{
    ValueTask<Result<sbyte>> GetRadioPowerAsync(TimeSpan timeout, CancellationToken ct);
    ValueTask<Result> SetRadioPowerAsync(sbyte power, TimeSpan timeout, CancellationToken ct);
}
