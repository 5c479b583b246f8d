using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text;
using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Mediator;
using StandIns.Device;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// Detection over the CAN programmer (with bus speed discovery), attach (properties, settings) and classic
/// flashing over CAN, as the app runs them: a ConfigureBussinessLayer host, the transports' registration
/// points registered as DORNEVAN.Presentation.Wpf's App does, the MediatorService calls of the screens, against the device stand-in
/// behind its CAN front.
/// </summary>
[Collection(SerialPortSettingCollection.Name)]
public sealed class DeviceCanTests : IDisposable
{
    private readonly SimulatedDevice device = new() { Type = DEVICE_TYPE.IGLA_M };
    private readonly CanFront front;
    private readonly DeviceTestHost host = new();

    public DeviceCanTests()
    {
        front = new CanFront(device);
        DeviceTestHost.Plug(front.SettingEntry);
    }

    public void Dispose()
    {
        host.Dispose();
        front.Dispose();
    }

    private MediatorService Mediator => host.Mediator;

    private PhysicalAddress Address => new(Encoding.ASCII.GetBytes(front.PortName));

    /// <summary>The detection screen on CAN: scan until the device is listed and discovered, then stop.</summary>
    private async Task<DeviceStateChangeCommand> ScanAsync()
    {
        var listed = await host.ScanAsync(PHY_IFACE_TYPE.PHY_CAN);
        await Mediator.StopScanningForDevicesAsync();
        return listed;
    }

    [Fact]
    public async Task ScanningFindsTheDeviceBehindTheAdapter_TunedToTheBusSpeed()
    {
        var listed = await ScanAsync();

        Assert.Equal(PHY_IFACE_TYPE.PHY_CAN, listed.Interface);
        Assert.Equal(Address, listed.Properties.DeviceAddress);
        Assert.Equal(DEVICE_TYPE.IGLA_M, listed.Properties.NRFDeviceType.DeviceType);
        Assert.Equal(front.BusSpeed, front.AdapterSpeed);
    }

    [Fact]
    public async Task AttachShowsTheDeviceProperties_AndASettingIsReadAndWritten()
    {
        await ScanAsync();
        Assert.True((await Mediator.AttachToDeviceAsync(PHY_IFACE_TYPE.PHY_CAN, Address)).Success);

        var properties = (await Mediator.GetCurrentDevicePropertiesAsync())!;
        Assert.Equal((2, 5, 3), (properties.STMVersionProperty.Value.MajorVersion, properties.STMVersionProperty.Value.MinorVersion, properties.STMVersionProperty.Value.PatchVersion));
        Assert.Equal(device.SerialNumber, properties.DeviceSerialNumberProperty.Value);
        Assert.Equal(device.Descriptor, properties.DescriptorNameProperty.Value);

        var stm = SERVER_CODE_TYPE.STM;
        Assert.Equal(BitConverter.GetBytes((short)300), (await Mediator.GetParamAsync(stm, PARAM_ID_TYPE.PARAM_ID_GYRO_SHOCK1_LEVEL)).ParamData);
        Assert.Equal([45], (await Mediator.SetParamAsync(stm, PARAM_ID_TYPE.PARAM_ID_AZ_TIME, [45])).ParamData);
        Assert.Equal([45], device.GetParameter(stm, PARAM_ID_TYPE.PARAM_ID_AZ_TIME)!.Value);
    }

    /// <summary>
    /// The flash screen with a classic image: through the CAN flashing service (bootloader jump and restart, bus speed
    /// found again, erase, write, CRC); the image is large enough to take two flow-control blocks of the device.
    /// </summary>
    [Fact]
    public async Task FlashingClassicWritesTheImage_AndTheDeviceStartsItsApplication()
    {
        byte[] firmware = [.. Enumerable.Range(0, 64).Select(i => (byte)(i * 7))];
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.hex");
        File.WriteAllBytes(path, BusinessHostTests.Hex(DEVICE_TYPE.IGLA_M, firmware));
        await ScanAsync();
        Assert.True((await Mediator.AttachToDeviceAsync(PHY_IFACE_TYPE.PHY_CAN, Address)).Success);

        var model = Assert.IsType<ClassicFirmwareModel>((await Mediator.FirmwareModelAsync(path)).Firmware);
        File.Delete(path);
        Assert.True(await Mediator.FlashDeviceClassicAsync(model.FirmwareInfo, model.FirmwareBinaries));

        Assert.Equal(firmware, device.ReadFlash(0x08004000, firmware.Length));
        Assert.False(device.InBootloader);
    }

    /// <summary>The adapter is moved to a bus whose speed it has no setting for: attach gives up with a failed result.</summary>
    [Fact]
    public async Task AttachFailsInTime_WhenTheAdapterRunsAtNoSpeedOfTheBus()
    {
        await ScanAsync();
        front.BusSpeed = 20;

        var clock = Stopwatch.StartNew();
        Assert.False((await Mediator.AttachToDeviceAsync(PHY_IFACE_TYPE.PHY_CAN, Address)).Success);
        Assert.InRange(clock.Elapsed, TimeSpan.Zero, DeviceTestHost.Patience);
    }
}
