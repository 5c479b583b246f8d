/*
 * Gets and sets a device's radio power as a signed byte, each call bounded by a timeout and a
 * cancellation token.
 */
namespace DORNEVAN.Transport.Extensions;

using System;
using System.Threading;
using System.Threading.Tasks;
using Common;

public interface IBleSlsServiceExtension
{
    ValueTask<Result<sbyte>> GetRadioPowerAsync(TimeSpan timeout, CancellationToken ct);
    ValueTask<Result> SetRadioPowerAsync(sbyte power, TimeSpan timeout, CancellationToken ct);
}
