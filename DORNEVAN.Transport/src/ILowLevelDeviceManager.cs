/*
 * Discovers devices on one physical interface and publishes each found device and every status
 * change as observables. It also exposes the current status and discovery mode. Scanning is
 * started and stopped through the two signal methods, and any internal device cache can be
 * cleared.
 */
namespace DORNEVAN.Transport;

using Author.GlobalConf;
using Common;

public interface ILowLevelDeviceManager : IDisposable
{
    IObservable<ILowLevelDevice> DeviceFound { get; }
    IObservable<DeviceManagerStatus> Status { get; }
    DeviceManagerStatus CurrentStatus { get; }
    PHY_IFACE Interface { get; }
    bool RequireScanningContinueAfterConnect { get; }
    bool HasInternalDeviceCache { get; }
    DiscoveryModeStatus CurrentDiscoveryMode { get; }

    bool IsInScanning { get; }
    
    Task<Result> SignalStartScanningAsync(CancellationToken ct);
    Task<Result> SignalStopScanningAsync(CancellationToken ct);
    
    void CleanDeviceCache();
}
