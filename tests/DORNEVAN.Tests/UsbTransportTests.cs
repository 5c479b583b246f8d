using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using Author.GlobalConf;
using DORNEVAN.Common;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport;
using DORNEVAN.Transport.Usb.StmVirtualCom;
using Microsoft.Extensions.DependencyInjection;
using StandIns.Serial;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// Tests that set the serial port setting (an environment variable of the process) join this
/// collection, so they never run at the same time.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class SerialPortSettingCollection
{
    public const string Name = "Serial port setting";
}

[Collection(SerialPortSettingCollection.Name)]
public sealed class UsbTransportTests
{
    private const ushort StmVid = 0x0483, StmPid = 0x5740;

    /// <summary>
    /// The USB manager as the app gets it: the registration point registered with the provider,
    /// then the manager asked for by the interface the USB screen names.
    /// </summary>
    private static ILowLevelDeviceManager UsbManager(ServiceProvider services)
    {
        var provider = services.GetRequiredService<IDeviceManagerProvider>();
        provider.RegisterProvider(new StmVirtualComDeviceRegistrationPoint());
        return provider.GetDeviceManager(PHY_IFACE_TYPE.PHY_USB);
    }

    private static ServiceProvider Services() => new ServiceCollection()
        .AddLogging()
        .AddSingleton<IDeviceManagerProvider, DefaultDeviceManagerProvider>()
        .BuildServiceProvider();

    [Fact]
    public async Task UsbDeviceIsFoundOpenedAndExchangesBytes()
    {
        using var pty = new PseudoTerminal();
        Environment.SetEnvironmentVariable(PortsEnumerator.SerialPortsVariable, pty.SettingEntry(StmVid, StmPid, "STM32 Virtual ComPort"));
        using var services = Services();
        var manager = UsbManager(services);

        // The subscription lives while the device is used: ending it disposes the devices it found.
        var found = new BlockingCollection<ILowLevelDevice>();
        using var discovery = manager.DeviceFound.Subscribe(found.Add);
        Assert.True(await manager.SignalStartScanningAsync(CancellationToken.None));
        Assert.True(found.TryTake(out var device, TimeSpan.FromSeconds(5)));
        Assert.Equal(new PhysicalAddress(Encoding.ASCII.GetBytes(pty.PortName)), device.Address);

        var stream = new CollectingDataStream();
        device.RegisterDataStream(stream);
        Assert.True(await device.ConnectAsync(CancellationToken.None));
        Assert.True(device.IsConnected);

        // More than one 256-byte packet, every byte value.
        var toDevice = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
        Assert.True(await device.PushToUARTAsync(new DeviceData(toDevice), hdlcProtocolRequired: false, TimeSpan.FromSeconds(2), CancellationToken.None));
        Assert.Equal(toDevice, pty.Read(toDevice.Length, TimeSpan.FromSeconds(5)));

        byte[] fromDevice = [0x00, 0x7E, 0x0A, 0x0D, 0xFF, 0x11];
        pty.Write(fromDevice);
        Assert.Equal(fromDevice, stream.Take(fromDevice.Length, TimeSpan.FromSeconds(5)));

        Assert.True(await device.DisconnectAsync());
        Assert.False(device.IsConnected);
    }

    [Fact]
    public async Task CanProgPortIsNotTakenByTheUsbManager()
    {
        using var canProg = new PseudoTerminal();
        using var stm = new PseudoTerminal();
        Environment.SetEnvironmentVariable(PortsEnumerator.SerialPortsVariable,
            canProg.SettingEntry(StmVid, StmPid, "CanProg USB-CAN") + ";" + stm.SettingEntry(StmVid, StmPid, "STM32 Virtual ComPort"));
        using var services = Services();
        var manager = UsbManager(services);

        // Three seconds are three scans.
        var found = manager.DeviceFound.Take(TimeSpan.FromSeconds(3)).ToList().ToTask();
        Assert.True(await manager.SignalStartScanningAsync(CancellationToken.None));
        var devices = await found;

        using var device = Assert.Single(devices);
        Assert.Equal(new PhysicalAddress(Encoding.ASCII.GetBytes(stm.PortName)), device.Address);
    }

    private sealed class CollectingDataStream : IDataStream
    {
        private readonly BlockingCollection<byte> bytes = new();

        public void ReceiveData(ReadOnlySpan<byte> bytesRead)
        {
            foreach (var b in bytesRead) bytes.Add(b);
        }

        public byte[] Take(int count, TimeSpan timeout) =>
            Enumerable.Range(0, count).Select(_ => bytes.TryTake(out var b, timeout) ? b : throw new TimeoutException()).ToArray();
    }
}
