/*
 * Defines a device manager for one physical interface that starts and stops scanning and publishes
 * found devices, status, discovery mode and initialization as observables, with current-value
 * properties beside those streams.
 */
using DORNEVAN.Common;
using Author.GlobalConf;

namespace DORNEVAN.Transport;

public enum InterfacePriority
{
    High,
    Low
}

public interface ILowLevelDeviceManager : IDisposable
{
    IObservable<DiscoveryModeStatus> DiscoveryMode { get; }
    IObservable<bool> Initialized { get; }
    IObservable<ILowLevelDevice> DeviceFound { get; }
    IObservable<DeviceManagerStatus> Status { get; }
    
    DeviceManagerStatus CurrentStatus { get; }
    PHY_IFACE Interface { get; }

    bool RequireScanningContinueAfterConnect { get; }
    bool HasInternalDeviceCache { get; }
    DiscoveryModeStatus CurrentDiscoveryMode { get; }
    

    bool IsInitialized { get; }
    bool IsInScanning { get; }

    Task<Result> SignalStartScanningAsync(CancellationToken ct);
    Task<Result> SignalStopScanningAsync(CancellationToken ct);
    /// <summary>
    /// Clears the cache whose presence HasInternalDeviceCache reports.
    /// </summary>
    void CleanDeviceCache();
}
