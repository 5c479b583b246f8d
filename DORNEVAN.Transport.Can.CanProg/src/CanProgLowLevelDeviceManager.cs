using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DORNEVAN.Common;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport.Can.CanProg.Internal;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.Can.CanProg;

/// <summary>
/// Keeps one CanProgLowLevelDevice per adapter port (description containing "canprog") the
/// enumerator reports, and offers them while scanning; the same port gives the same device until
/// the cache is cleaned or the port disappears.
/// </summary>
internal sealed class CanProgLowLevelDeviceManager : ILowLevelDeviceManager
{
    private readonly ICommunicationEnumerator communicationEnumerator;
    private readonly ILoggerFactory loggerFactory;
    private readonly ConcurrentDictionary<string, CanProgLowLevelDevice> devices = new();
    private readonly Subject<ILowLevelDevice> deviceFound = new();

    public IObservable<ILowLevelDevice> DeviceFound => deviceFound;
    /// <summary>
    /// CurrentStatus becomes Idle only when something subscribes to Status; before that it holds
    /// the enum's default value.
    /// </summary>
    public IObservable<DeviceManagerStatus> Status => Observable.Return(DeviceManagerStatus.Idle).Do(e => CurrentStatus = e);
    public DeviceManagerStatus CurrentStatus { get; private set; }
    public PHY_IFACE Interface => PHY_IFACE.PHY_CAN;
    public bool RequireScanningContinueAfterConnect => false;
    public bool HasInternalDeviceCache => true;
    public DiscoveryModeStatus CurrentDiscoveryMode { get; private set; }
    public bool IsInScanning => CurrentDiscoveryMode == DiscoveryModeStatus.Start;

    public CanProgLowLevelDeviceManager(ICommunicationEnumerator communicationEnumerator, ILoggerFactory loggerFactory)
    {
        this.communicationEnumerator = communicationEnumerator ?? throw new ArgumentNullException(nameof(communicationEnumerator));
        this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        // Ports that appear before any scan are still cached here, but OnDeviceAppeared offers
        // them only while scanning.
        communicationEnumerator.DeviceAppeared += OnDeviceAppeared;
        communicationEnumerator.DeviceDisappeared += OnDeviceDisappeared;
    }

    public Task<Result> SignalStartScanningAsync(CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
            return Result.Cancelled("Start scanning signal has been cancelled", ct);
        CurrentDiscoveryMode = DiscoveryModeStatus.Start;
        // Ports found before the start are offered now; later ones as they appear.
        foreach (var port in communicationEnumerator.PullAll())
            GetDevice(port);
        // Every cached device is offered on each start, including ones offered before, so
        // subscribers can see the same device again.
        foreach (var device in devices.Values)
            deviceFound.OnNext(device);
        return Result.Ok();
    }

    public Task<Result> SignalStopScanningAsync(CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
            return Result.Cancelled("Stop scanning signal has been cancelled", ct);
        CurrentDiscoveryMode = DiscoveryModeStatus.Stop;
        return Result.Ok();
    }

    /// <summary>
    /// A port seen after the clear gets a new device instance instead of the cached one.
    /// </summary>
    public void CleanDeviceCache() => devices.Clear();

    public void Dispose()
    {
        // Handlers come off before the enumerator is disposed, and the subject completes last, so
        // no OnNext from the enumerator follows OnCompleted.
        communicationEnumerator.DeviceAppeared -= OnDeviceAppeared;
        communicationEnumerator.DeviceDisappeared -= OnDeviceDisappeared;
        communicationEnumerator.Dispose();
        deviceFound.OnCompleted();
    }

    private ValueTask OnDeviceAppeared(ICommunicationEnumerator sender, SerialPortInfo port)
    {
        var device = GetDevice(port);
        if (device is not null && IsInScanning)
            deviceFound.OnNext(device);
        return ValueTask.CompletedTask;
    }

    private ValueTask OnDeviceDisappeared(ICommunicationEnumerator sender, SerialPortInfo port)
    {
        // Removal is by port name, so a port that reappears builds a new device.
        devices.TryRemove(port.Name, out _);
        return ValueTask.CompletedTask;
    }

    private CanProgLowLevelDevice? GetDevice(SerialPortInfo port)
    {
        // Ports whose description lacks "canprog" in any letter case give null and are never
        // cached or offered.
        if (!port.Description.Contains("canprog", StringComparison.OrdinalIgnoreCase))
            return null;
        // Concurrent calls for one name may run the factory more than once, but every caller gets
        // the one stored instance.
        return devices.GetOrAdd(port.Name, _ =>
        {
            // The parser reads everything the port receives and raises the adapter's events.
            var communication = new DotNetCommunication(port);
            var eventsParser = new EventsParser(loggerFactory.CreateLogger<EventsParser>());
            communication.RegisterDataStream(eventsParser);
            return new CanProgLowLevelDevice(this, communication, eventsParser, loggerFactory.CreateLogger<CanProgLowLevelDevice>());
        });
    }
}
