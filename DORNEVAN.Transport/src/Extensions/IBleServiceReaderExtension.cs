/*
 * Reads the current data of one service type from a device, bounded by a timeout and cancellation.
 */
namespace DORNEVAN.Transport.Extensions;

using System;
using System.Threading;
using System.Threading.Tasks;
using Common;

public interface IBleServiceReaderExtension
{
    ValueTask<Result<DeviceData>> PullFromServiceAsync(DataServiceType serviceType, TimeSpan timeout,
        CancellationToken ct);
}
