/*
 * Reads one device information value, selected by DataServiceType, within a timeout.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Transport.Extensions;

public interface IBleServiceReaderExtension
{
    ValueTask<Result<DeviceResponse>> PullFromServiceAsync(DataServiceType serviceType, TimeSpan timeout,
        CancellationToken ct);
}
