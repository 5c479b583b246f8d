/*
 * Reports tag number, RSSI, battery and type from a device. A caller checks support, starts
 * listening, observes TagInformationChanged, and then stops listening.
 */
namespace DORNEVAN.Transport.RF.Extensions;

using System.Runtime.InteropServices;
using DORNEVAN.Common;

[StructLayout(LayoutKind.Auto)]
public readonly record struct TagInformation(int Number, sbyte Rssi, int Battery, int TagType);

public interface IBleTagServiceExtension
{
    IObservable<TagInformation> TagInformationChanged { get; }
    bool HasTagListeningSupport();
    ValueTask<Result> StartListenTagChangesAsync(CancellationToken ct);
    ValueTask<Result> StopListenTagChangesAsync();
}
