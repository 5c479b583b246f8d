/*
 * Discovers virtual COM ports by polling and hands each new one out as a low-level device. A timer
 * that ticks every second drives DeviceFound. On each tick, matching ports are enumerated and a
 * device is emitted for each address that subscriber has not yet seen. SignalStartScanningAsync
 * and SignalStopScanningAsync start and stop the timer and report the mode through DiscoveryMode.
 * Dispose completes that stream and releases the timer.
 */
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Reactive;
using DORNEVAN.Transport.Utils;
using Author.GlobalConf;
using System.Net.NetworkInformation;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Transport.Usb.StmVirtualCom;

internal class StmVirtualComLowLevelDeviceManager : ILowLevelDeviceManager
{
    /// <summary>
    /// Poll period of the port scanner. The timer's ticks run on the thread pool context.
    /// </summary>
    private static readonly TimeSpan DefaultScannerInterval = TimeSpan.FromMilliseconds(1000);

    readonly ILogger<StmVirtualComLowLevelDeviceManager> logger;
    readonly BehaviorSubject<DiscoveryModeStatus> discoveryMode;
    readonly ObservableTimer comDeviceScannerTimer;

    /// <summary>
    /// The flags are ints so Interlocked.Exchange can swap them, and volatile reads see the latest
    /// value from any thread.
    /// </summary>
    private volatile int currentDiscoveryMode;
    private volatile int isInitialized;
    private volatile int isInScanning;
    private volatile int isDisposed;

    public IObservable<DiscoveryModeStatus> DiscoveryMode => discoveryMode;

    public IObservable<bool> Initialized => Observable.Return(true);
    public IObservable<ILowLevelDevice> DeviceFound { get; }
    /// <summary>
    /// Emits Ok once per subscription and records it in CurrentStatus as a side effect, so
    /// CurrentStatus keeps its default until something subscribes.
    /// </summary>
    public IObservable<DeviceManagerStatus> Status => Observable.Return(DeviceManagerStatus.Ok)
                                                                 .Do(e => this.CurrentStatus = e);
    public DeviceManagerStatus CurrentStatus { get; private set; }
    public PHY_IFACE_TYPE Interface => PHY_IFACE_TYPE.USB;
    public bool RequireScanningContinueAfterConnect => false;
    public bool HasInternalDeviceCache => true;

    public DiscoveryModeStatus CurrentDiscoveryMode
    {
        get => (DiscoveryModeStatus)currentDiscoveryMode;
        private set => Interlocked.Exchange(ref currentDiscoveryMode, (int)value);
    }

    public bool IsInitialized
    {
        get => isInitialized != 0;
        private set => Interlocked.Exchange(ref isInitialized, value ? 1 : 0);
    }

    public bool IsInScanning
    {
        get => isInScanning != 0;
        private set => Interlocked.Exchange(ref isInScanning, value ? 1 : 0);
    }

    public bool IsDisposed
    {
        get => isDisposed != 0;
        private set => Interlocked.Exchange(ref isDisposed, value ? 1 : 0);
    }

    [SkipLocalsInit]
    public StmVirtualComLowLevelDeviceManager(ILoggerFactory loggerFactory)
    {
        if (loggerFactory is null)
            throw new ArgumentNullException(nameof(loggerFactory));

        this.logger = loggerFactory.CreateLogger<StmVirtualComLowLevelDeviceManager>();
        this.discoveryMode = new BehaviorSubject<DiscoveryModeStatus>(DiscoveryModeStatus.Unknown);
        this.comDeviceScannerTimer = new ObservableTimer(DefaultScannerInterval, TaskEx.ThreadPoolContext);

        // Each subscriber gets its own device list and timer subscription. Two subscribers
        // therefore each receive a separate device instance for the same port.
        this.DeviceFound = Observable.Create<ILowLevelDevice>(subscription =>
        {
            var deviceList = new BlockingDeviceList();

            var portWatchingDisposable = comDeviceScannerTimer.Subscribe(_ =>
            {
                var comPortDeviceInfo = StmVirtualComHelper.GetAvailableComPortsAsync();
                foreach (SerialPortInfo device in comPortDeviceInfo)
                {
                    var address = device.ToPhysicalAddress();
                    // Ports are matched by the address built from the port name. A port that stays
                    // present is emitted once per subscriber, not on every tick.
                    if (!deviceList.Exists(address))
                    {
                        // Ports whose description contains canprog, in any letter case, are never
                        // added to the list, so they are checked and skipped again on every tick.
                        if (device.Description.ToLower().Contains("canprog"))
                        {
                            continue;
                        }

                        var asyncCommunication = new DotNetCommunication(device);
                        var dev = new StmVirtualComLowLevelDevice(this, asyncCommunication,
                                                              loggerFactory.CreateLogger<StmVirtualComLowLevelDevice>());
                        deviceList.AddIfNotExist(dev);
                        subscription.OnNext(dev);
                    }
                }
            });

            // Unsubscribing completes the observer, ends this subscriber's timer subscription and
            // forgets the known ports. A new subscription then reports every present port again.
            return Disposable.Create(() =>
            {
                subscription.OnCompleted();
                portWatchingDisposable.Dispose();
                deviceList.Clear();
            });
        });
    }

    /// <summary>
    /// After this runs, discoveryMode.IsDisposed is true, so both Signal methods skip pushing a
    /// mode.
    /// </summary>
    public void Dispose()
    {
        this.discoveryMode.OnCompleted();
        this.discoveryMode.Dispose();
        this.comDeviceScannerTimer.Dispose();
    }

    /// <summary>
    /// A cancelled token returns without starting anything. Otherwise the timer starts, the mode
    /// becomes Runned, and Runned is pushed to DiscoveryMode unless Dispose has already disposed
    /// the subject.
    /// </summary>
    public Task SignalStartScanningAsync(CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
            return Task.CompletedTask;

        comDeviceScannerTimer.Start();
        CurrentDiscoveryMode = DiscoveryModeStatus.Runned;
        logger?.ZeroLogDebug("Start device discovery");

        if (!this.discoveryMode.IsDisposed)
            this.discoveryMode.OnNext(DiscoveryModeStatus.Runned);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Pushes Stopped before stopping the timer. A cancelled token returns early and leaves the
    /// timer running.
    /// </summary>
    public Task SignalStopScanningAsync(CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
            return Task.CompletedTask;

        if (!this.discoveryMode.IsDisposed)
            this.discoveryMode.OnNext(DiscoveryModeStatus.Stopped);

        comDeviceScannerTimer.Stop();
        CurrentDiscoveryMode = DiscoveryModeStatus.Stopped;
        logger?.ZeroLogDebug("Stop device discovery");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Does nothing, because known ports live in each DeviceFound subscription's own list and are
    /// cleared only when that subscription ends.
    /// </summary>
    public void CleanDeviceCache() { }
}
