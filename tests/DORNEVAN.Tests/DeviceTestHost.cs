using System.Net.NetworkInformation;
using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using DORNEVAN.Transport.Can.CanProg;
using DORNEVAN.Transport.RF.Bluegiga;
using DORNEVAN.Transport.Usb.StmVirtualCom;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// The host the device tests run on: built with ConfigureBussinessLayer (plus any settings a test needs), the
/// transports' registration points registered as DORNEVAN.Presentation.Wpf's App does; and the detection screen's scan and attach.
/// </summary>
internal sealed class DeviceTestHost : IDisposable
{
    /// <summary>
    /// Every wait in this host is bounded by this: the first scan report and each Until loop.
    /// </summary>
    public static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);
    private readonly IHost host;

    public DeviceTestHost(Dictionary<string, string?>? settings = null)
    {
        // A null settings dictionary becomes an empty in-memory configuration.
        host = new HostBuilder()
            .ConfigureAppConfiguration(b => b.AddInMemoryCollection(settings ?? []))
            .ConfigureServices((_, s) => s.AddSingleton<IEnvironmentService, TestEnvironment>()
                .AddSingleton<IExternalSerialPortChangedNotifier, NoPortChanges>())
            .ConfigureBussinessLayer(new Version(4, 5, 0), ApplicationBranding.Generic)
            .Build();
        // The transports are registered on the built host's provider, so they are in place before
        // any scan a test starts.
        var provider = host.Services.GetRequiredService<IDeviceManagerProvider>();
        provider.RegisterProvider(new BluegigaDeviceRegistrationPoint());
        provider.RegisterProvider(new StmVirtualComDeviceRegistrationPoint());
        provider.RegisterProvider(new CanProgDeviceRegistrationPoint());
    }

    public void Dispose() => host.Dispose();

    public MediatorService Mediator => host.Services.GetRequiredService<MediatorService>();

    /// <summary>Plugs devices in: their ports make the serial port setting.</summary>
    public static void Plug(params string[] settingEntries) =>
        Environment.SetEnvironmentVariable(PortsEnumerator.SerialPortsVariable, string.Join(';', settingEntries));

    public static async Task Until(Func<bool> condition)
    {
        // Polls every 50 ms and gives up after Patience without failing, so the caller's own
        // asserts must catch a condition that never came true.
        var deadline = DateTime.UtcNow + Patience;
        while (!condition() && DateTime.UtcNow < deadline) await Task.Delay(50);
    }

    /// <summary>Scans on <paramref name="iface"/> until a device is listed and <paramref name="discovered"/> (by default: its discovery is done).</summary>
    public async Task<DeviceStateChangeCommand> ScanAsync(PHY_IFACE_TYPE iface, Func<IDeviceProperties, bool>? discovered = null)
    {
        // Continuations run asynchronously, so the awaiting test does not resume inside the
        // notification callback. TrySetResult keeps only the first report and ignores later ones.
        var found = new TaskCompletionSource<DeviceStateChangeCommand>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The subscription is taken before scanning starts, so the first report cannot be missed.
        using (Mediator.ObserveNotifications<DeviceStateChangeCommand>(n => found.TrySetResult(n)))
        {
            Assert.True((await Mediator.StartScanningForDevicesAsync(iface, true)).Success);
            // Throws TimeoutException if nothing is listed within Patience.
            var listed = await found.Task.WaitAsync(Patience);
            discovered ??= p => p.DeviceStatusProperty.Value == DeviceStatusDesc.Success;
            // Until does not throw, so the listed device comes back even if discovery never
            // finished.
            await Until(() => discovered(listed.Properties));
            return listed;
        }
    }

    /// <summary>The detection screen: scan until the device is discovered, stop, attach to it.</summary>
    public async Task<IDeviceProperties> AttachAsync(PHY_IFACE_TYPE iface, PhysicalAddress address)
    {
        // Scan, stop, then attach, the order the detection screen uses.
        await ScanAsync(iface);
        await Mediator.StopScanningForDevicesAsync();
        Assert.True((await Mediator.AttachToDeviceAsync(iface, address)).Success);
        // Attach was asserted to succeed, so current properties are expected to be present.
        return (await Mediator.GetCurrentDevicePropertiesAsync())!;
    }

    /// <summary>
    /// Never raises its event, so the only port list the host sees is the one Plug writes into the
    /// environment.
    /// </summary>
    private sealed class NoPortChanges : IExternalSerialPortChangedNotifier
    {
        public event SyncEventHandler<IExternalSerialPortChangedNotifier>? NotifyStatusChanged;
    }

    internal sealed class TestEnvironment : IEnvironmentService
    {
        /// <summary>
        /// Kept equal to the version passed to ConfigureBussinessLayer.
        /// </summary>
        public VersionInfo Version => VersionInfo.FromString("4.5.0");
        public ApplicationBranding Branding => ApplicationBranding.Generic;
        public string ApplicationName => "test";
    }
}
