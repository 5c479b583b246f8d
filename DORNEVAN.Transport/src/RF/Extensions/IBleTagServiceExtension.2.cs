/*
 * Starts and stops listening for tag changes, which are published through TagInformationChanged;
 * HasTagListeningSupport tells whether listening is available.
 */
using DORNEVAN.Common;

namespace DORNEVAN.Transport.RF.Extensions;

public interface IBleTagServiceExtension
{
    IObservable<TagInformation> TagInformationChanged { get; }
    bool HasTagListeningSupport();
    ValueTask<Result> StartListenTagChangesAsync(CancellationToken ct);
    ValueTask<Result> StopListenTagChangesAsync();
}
