/*
 * Discovers matching serial ports by polling on a shared one-second timer and hands out each new
 * port as a device. Every DeviceFound subscription keeps its own device list keyed by the
 * port-name address. A port is therefore emitted once per subscriber until that subscription is
 * disposed, which clears the list. SignalStartScanningAsync and SignalStopScanningAsync start and
 * stop the timer and record the discovery mode. The mode and flag properties live in Int32 fields
 * written by compare-and-swap.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Reactive;
using DORNEVAN.Transport.Utils;
using Author.GlobalConf;
using Microsoft.Extensions.Logging;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Transport.Usb.StmVirtualCom;

internal sealed class StmVirtualComLowLevelDeviceManager : ILowLevelDeviceManager
{
    /// <summary>
    /// While the timer runs, ports are enumerated about once a second.
    /// </summary>
    private static readonly TimeSpan DefaultScannerInterval = TimeSpan.FromMilliseconds(1000);

    private readonly ILogger<StmVirtualComLowLevelDeviceManager>? logger;
    private readonly ObservableTimer comDeviceScannerTimer;

    /// <summary>
    /// These are Int32 fields so that Interlocked can update them; the flags store 1 for true and 0
    /// for false.
    /// </summary>
    private Int32 currentDiscoveryMode;
    private Int32 isInitialized;
    private Int32 isInScanning;
    private Int32 isDisposed;

    public IObservable<ILowLevelDevice> DeviceFound { get; }

    /// <summary>
    /// Each subscription emits Idle once and, as a side effect, sets CurrentStatus to Idle. Until
    /// something subscribes, CurrentStatus keeps its default value.
    /// </summary>
    public IObservable<DeviceManagerStatus> Status =>
        Observable.Return(DeviceManagerStatus.Idle)
                  .Do(e => CurrentStatus = e);

    public DeviceManagerStatus CurrentStatus { get; private set; }
    public PHY_IFACE Interface => PHY_IFACE.PHY_USB;
    public Boolean RequireScanningContinueAfterConnect => false;
    public Boolean HasInternalDeviceCache => true;

    public DiscoveryModeStatus CurrentDiscoveryMode
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => Unsafe.As<Int32, DiscoveryModeStatus>(ref this.currentDiscoveryMode);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set
        {
            Int32 oldValue;
            // The loop retries until the compare-exchange finds the field unchanged, so the write
            // is atomic and the last successful swap wins.
            do
            {
                oldValue = this.currentDiscoveryMode;
            } while (Interlocked.CompareExchange(ref this.currentDiscoveryMode, (Int32)value, oldValue) != oldValue);
        }
    }

    public Boolean IsInitialized
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.isInitialized != 0;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set
        {
            // Uses the same compare-and-swap write as the mode setter, mapping true to 1 and false
            // to 0.
            Int32 oldValue;
            do
            {
                oldValue = this.isInitialized;
            } while (Interlocked.CompareExchange(ref this.isInitialized, value is true ? 1 : 0, oldValue) != oldValue);
        }
    }

    public Boolean IsInScanning
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.isInScanning != 0;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set
        {
            Int32 oldValue;
            do
            {
                oldValue = this.isInScanning;
            } while (Interlocked.CompareExchange(ref this.isInScanning, value is true ? 1 : 0, oldValue) != oldValue);
        }
    }

    public Boolean IsDisposed
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => this.isDisposed != 0;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set
        {
            Int32 oldValue;
            do
            {
                oldValue = this.isDisposed;
            } while (Interlocked.CompareExchange(ref this.isDisposed, value is true ? 1 : 0, oldValue) != oldValue);
        }
    }

    public StmVirtualComLowLevelDeviceManager(ILoggerFactory loggerFactory)
    {
        if (loggerFactory is null) { throw new ArgumentNullException(nameof(loggerFactory)); }
        this.logger = loggerFactory.CreateLogger<StmVirtualComLowLevelDeviceManager>();
        // Ticks run on the task pool, so scan callbacks can run at the same time as the Signal
        // methods and the subscribers.
        this.comDeviceScannerTimer = new ObservableTimer(DefaultScannerInterval, TaskPoolScheduler.Default);

        // Cold stream: nothing is scanned for a subscriber before it subscribes, and each
        // subscriber gets its own list and its own device instances.
        this.DeviceFound = Observable.Create<ILowLevelDevice>(subscription =>
        {
            var deviceList = new BlockingDeviceList();

            var portWatchingDisposable = this.comDeviceScannerTimer
                                             .Subscribe(_ =>
                                              {
                                                  // The full enumeration repeats on every tick. Ports
                                                  // already in this subscriber's list are skipped by
                                                  // address, so each port is emitted once.
                                                  foreach (var scannedPort in StmVirtualComHelper.GetAvailableComPortsAsync())
                                                  {
                                                      var scannedAddress = StmVirtualComHelper.ToPhysicalAddress(scannedPort);
                                                      if (deviceList.Exists(scannedAddress)) { continue; }

                                                      // A port whose description contains canprog, in any
                                                      // letter case, is never turned into a device.
                                                      if (scannedPort.Description.ToLower().Contains("canprog"))
                                                      {
                                                          continue;
                                                      }

                                                      // The new device takes ownership of this
                                                      // communication object and disposes it when the
                                                      // device itself is disposed.
                                                      var asyncCommunication = new DotNetCommunication(scannedPort);
                                                      var newDevice = new StmVirtualComLowLevelDevice(this,
                                                          asyncCommunication,
                                                          loggerFactory.CreateLogger<StmVirtualComLowLevelDevice>());

                                                      // The device is added before it is emitted, so the
                                                      // next tick already sees the port as known.
                                                      deviceList.AddIfNotExist(newDevice);
                                                      subscription.OnNext(newDevice);
                                                  }
                                              });

            return Disposable.Create(() =>
            {
                // Ends the stream, stops this subscriber's scanning and drops its list; Clear
                // disposes the devices it emitted.
                subscription.OnCompleted();
                portWatchingDisposable.Dispose();
                deviceList.Clear();
            });
        });
    }

    public void Dispose()
    {
        // Ends ticks from the shared timer for every subscription. Their lists are cleared only
        // when their subscriptions are disposed.
        this.comDeviceScannerTimer.Dispose();
    }

    public Task<Result> SignalStartScanningAsync(CancellationToken cancellationToken)
    {
        // A cancelled token returns a Cancelled result and leaves both the timer and the mode
        // untouched.
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled("Start scanning signal has been cancelled", cancellationToken);
        }

        // Starting the shared timer is what makes active DeviceFound subscriptions scan. The mode
        // is recorded after the timer starts.
        this.comDeviceScannerTimer.Start();
        this.CurrentDiscoveryMode = DiscoveryModeStatus.Start;
        this.logger?.ZeroLogDebug("Start device discovery");

        return Result.Ok();
    }

    public Task<Result> SignalStopScanningAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Result.Cancelled("Stop scanning signal has been cancelled", cancellationToken);
        }

        // Stops ticks for every subscriber; devices already emitted stay in their lists.
        this.comDeviceScannerTimer.Stop();
        this.CurrentDiscoveryMode = DiscoveryModeStatus.Stop;
        this.logger?.ZeroLogDebug("Stop device discovery");

        return Result.Ok();
    }

    /// <summary>
    /// Does nothing, because the caches are the per-subscription lists, which empty only when their
    /// subscription is disposed.
    /// </summary>
    public void CleanDeviceCache() { }
}
