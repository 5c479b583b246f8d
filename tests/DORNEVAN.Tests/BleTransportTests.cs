using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using Author.GlobalConf;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Threading;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport;
using DORNEVAN.Transport.Extensions;
using DORNEVAN.Transport.RF.Bluegiga;
using JALTENIX.Peripheral.BLE;
using Microsoft.Extensions.DependencyInjection;
using StandIns.Serial;
using Xunit;

namespace DORNEVAN.Tests;

[Collection(SerialPortSettingCollection.Name)]
public sealed class BleTransportTests
{
    private static readonly byte[] Address = [0x11, 0x22, 0x33, 0x44, 0x55, 0x66];
    private static readonly byte[] NameAd = [.. new byte[] { 9, 0x09 }, .. "IGLA-BLE"u8];
    private static readonly byte[] ManufacturerAd = [5, 0xFF, 0xFF, 0xFF, 0x00, (byte)DEVICE_TYPE.DEVICE_RAPTOR];

    /// <summary>
    /// The BLE manager as the app gets it: the registration point registered with the provider,
    /// then the manager asked for by the wireless interface.
    /// </summary>
    private static ILowLevelDeviceManager BleManager(ServiceProvider services)
    {
        var provider = services.GetRequiredService<IDeviceManagerProvider>();
        provider.RegisterProvider(new BluegigaDeviceRegistrationPoint());
        return provider.GetDeviceManager(PHY_IFACE_TYPE.wireless);
    }

    private static ServiceProvider Services(PseudoTerminal pty)
    {
        Environment.SetEnvironmentVariable(PortsEnumerator.SerialPortsVariable, pty.SettingEntry(0x2458, 0x0001, "Low Energy Dongle"));
        return new ServiceCollection()
            .AddLogging()
            .AddSingleton<IExternalSerialPortChangedNotifier, NoPortChanges>()
            .AddSingleton<IDeviceManagerProvider, DefaultDeviceManagerProvider>()
            .BuildServiceProvider();
    }

    [Fact]
    public async Task DongleIsReadyAndScanReportsTheAdvertisingDevice()
    {
        using var pty = new PseudoTerminal();
        using var dongle = new Dongle(pty, Advert(0, NameAd), Advert(4, ManufacturerAd));
        using var services = Services(pty);
        var manager = BleManager(services);

        await manager.Status.FirstAsync(s => s == DeviceManagerStatus.Ready).Timeout(TimeSpan.FromSeconds(5));
        var found = manager.DeviceFound.FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();
        Assert.True(await manager.SignalStartScanningAsync(CancellationToken.None));
        using var device = await found;

        Assert.Equal("IGLA-BLE", device.AdvertisingData.LocalName);
        Assert.Equal(DEVICE_TYPE.DEVICE_RAPTOR, device.AdvertisingData.DeviceType);
        Assert.Equal(-60, device.InitialQualityOfSignal);
        Assert.Equal(new PhysicalAddress(Address), device.Address);
        Assert.Equal([(6, 7), (6, 2)], dongle.Commands.Take(2));

        Assert.True(await manager.SignalStopScanningAsync(CancellationToken.None));
        Assert.Equal((6, 4), dongle.Commands.Last());
    }

    [Fact]
    public async Task ScanKeepsTheDataOfANonConnectableAdvert_AndFailsWhenTheDongleRefusesDiscovery()
    {
        using (var pty = new PseudoTerminal())
        using (var dongle = new Dongle(pty, Advert(2, NameAd)))
        using (var services = Services(pty))
        {
            var manager = BleManager(services);
            var found = manager.DeviceFound.FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();
            Assert.True(await manager.SignalStartScanningAsync(CancellationToken.None));
            using var device = await found;
            Assert.Equal("IGLA-BLE", device.AdvertisingData.LocalName);
        }

        using (var pty = new PseudoTerminal())
        using (var dongle = new Dongle(pty) { DiscoverResult = 0x0181 })
        using (var services = Services(pty))
        {
            Assert.False(await BleManager(services).SignalStartScanningAsync(CancellationToken.None));
        }
    }

    [Fact]
    public async Task LookupByAddressSkipsAScanResponseWithoutName()
    {
        using var pty = new PseudoTerminal();
        using var dongle = new Dongle(pty, Advert(4, ManufacturerAd), Advert(0, NameAd));
        using var services = Services(pty);
        var manager = (IBleDeviceByAddress)BleManager(services);

        var wanted = RFDeviceAddress.ParseBytes(Address);
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var result = await manager.GetDeviceByAddressAsync(a => a == wanted, cts.Token);

        Assert.True(result);
        using var device = result.Value;
        Assert.Equal("IGLA-BLE", device.AdvertisingData.LocalName);
        Assert.Null(device.AdvertisingData.DeviceType);
    }

    [Fact]
    public async Task LookupByNameFindsTheDevice_AndEndsTheScanItStarted()
    {
        using var pty = new PseudoTerminal();
        using var dongle = new Dongle(pty, Advert(0, NameAd));
        using var services = Services(pty);
        var manager = (IBleDeviceByAddress)BleManager(services);

        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var result = await manager.GetDeviceByNameAsync(name => name == "IGLA-BLE", cts.Token);

        Assert.True(result);
        // The lookup posts end-procedure without waiting for its answer: give the dongle time to read it.
        Assert.True(SpinWait.SpinUntil(() => dongle.Commands.LastOrDefault() == (6, 4), TimeSpan.FromSeconds(5)));
        result.Value.Dispose();
    }

    /// <summary>The retry the BLE device stops and restarts scanning with: each pass runs the work again.</summary>
    [Fact]
    public async Task RetryRunsTheWorkAgainUntilItSucceeds()
    {
        var runs = 0;
        var result = await TaskEx.RetryAsync(() => Task.FromResult(++runs < 3 ? Result.InvalidOperation("busy") : Result.Ok()), 5, CancellationToken.None);

        Assert.True(result);
        Assert.Equal(3, runs);
    }

    /// <summary>A gap scan-response event (06 00) from Address at -60 dBm.</summary>
    private static byte[] Advert(byte packetType, byte[] data) =>
        [0x80, (byte)(11 + data.Length), 0x06, 0x00, unchecked((byte)-60), packetType, .. Address, 0x00, 0xFF, (byte)data.Length, .. data];

    /// <summary>
    /// The BLED112 on the pseudo-terminal: answers set-scan-parameters, discover (then sends the
    /// adverts) and end-procedure, and records each command's class and id.
    /// </summary>
    private sealed class Dongle : IDisposable
    {
        private readonly PseudoTerminal pty;
        private readonly byte[][] adverts;
        private readonly Thread thread;
        private volatile bool stopped;

        public ConcurrentQueue<(int Class, int Id)> Commands { get; } = new();

        /// <summary>The result the dongle answers discover with; not 0: an error, and no adverts follow.</summary>
        public ushort DiscoverResult { get; init; }

        public Dongle(PseudoTerminal pty, params byte[][] adverts)
        {
            this.pty = pty;
            this.adverts = adverts;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        private void Run()
        {
            while (!stopped)
            {
                byte[] header;
                try { header = pty.Read(4, TimeSpan.FromMilliseconds(100)); }
                catch (TimeoutException) { continue; }
                pty.Read(header[1], TimeSpan.FromSeconds(1));
                Commands.Enqueue((header[2], header[3]));
                var result = (header[2], header[3]) == (6, 2) ? DiscoverResult : (ushort)0;
                pty.Write([0x00, 0x02, header[2], header[3], (byte)result, (byte)(result >> 8)]);
                if ((header[2], header[3]) == (6, 2) && result == 0)
                    foreach (var advert in adverts) pty.Write(advert);
            }
        }

        public void Dispose()
        {
            stopped = true;
            thread.Join();
        }
    }

    private sealed class NoPortChanges : IExternalSerialPortChangedNotifier
    {
        public event SyncEventHandler<IExternalSerialPortChangedNotifier>? NotifyStatusChanged;
    }
}
