using System.Net.NetworkInformation;
using System.Text;
using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using IglaLib;
using StandIns.Device;
using Xunit;
using DeviceCaps = DORNEVAN.Bussiness.Api.DeviceInteraction.DeviceCaps;
using DeviceAdvancedOptionsCaps = DORNEVAN.Bussiness.Api.DeviceInteraction.DeviceAdvancedOptionsCaps;

namespace DORNEVAN.Tests;

/// <summary>
/// Detection over USB, attach (properties, capabilities, reload, detach) and settings as the app runs
/// them: a host built with ConfigureBussinessLayer, the transports' registration points registered as DORNEVAN.Presentation.Wpf's App does, the
/// MediatorService calls of the detection, workbench and settings screens, against the device stand-in.
/// </summary>
[Collection(SerialPortSettingCollection.Name)]
public sealed class DeviceUsbTests : IDisposable
{
    private readonly List<UsbFront> fronts = [];
    private readonly DeviceTestHost host = new();

    public void Dispose()
    {
        host.Dispose();
        fronts.ForEach(f => f.Dispose());
    }

    internal MediatorService Mediator => host.Mediator;

    /// <summary>Plugs a device in: its port joins the serial port setting.</summary>
    private UsbFront Plug(SimulatedDevice device)
    {
        fronts.Add(new UsbFront(device));
        DeviceTestHost.Plug([.. fronts.Select(f => f.SettingEntry)]);
        return fronts[^1];
    }

    private static PhysicalAddress AddressOf(UsbFront front) => new(Encoding.ASCII.GetBytes(front.PortName));

    /// <summary>The detection screen on USB (the user picks the device once its discovery is done).</summary>
    internal Task<IDeviceProperties> AttachAsync(SimulatedDevice device) => host.AttachAsync(PHY_IFACE_TYPE.PHY_USB, AddressOf(Plug(device)));

    [Fact]
    public async Task ScanningReportsTheDeviceWithItsNameAndType_AndStopEndsIt()
    {
        var front = Plug(new SimulatedDevice { Type = DEVICE_TYPE.IGLA_M });
        var reported = new List<DeviceStateChangeCommand>();
        using var subscription = Mediator.ObserveNotifications<DeviceStateChangeCommand>(n => { lock (reported) reported.Add(n); });

        Assert.True((await Mediator.StartScanningForDevicesAsync(PHY_IFACE_TYPE.PHY_USB, true)).Success);
        await DeviceTestHost.Until(() => reported.Count > 0);
        await Mediator.StopScanningForDevicesAsync();

        var found = Assert.Single(reported);
        Assert.Equal(PHY_IFACE_TYPE.PHY_USB, found.Interface);
        Assert.Equal(AddressOf(front), found.Properties.DeviceAddress);
        Assert.Equal(DEVICE_TYPE.IGLA_M, found.Properties.NRFDeviceType.DeviceType);
        Assert.Equal(DeviceTypeRoutine.AdvertisingName(DEVICE_TYPE.IGLA_M), found.Properties.DeviceAdvertisingNameProperty.Value);

        // A device plugged in after the stop is not reported: the USB manager scans once a second.
        var late = Plug(new SimulatedDevice());
        await Task.Delay(TimeSpan.FromSeconds(2.5));
        Assert.DoesNotContain(reported, n => Equals(n.Properties.DeviceAddress, AddressOf(late)));
    }

    [Fact]
    public async Task AttachDiscoversTheDevice_ItsPropertiesCapabilitiesAndReloadFollowIt_AndDetachReleasesIt()
    {
        var device = new SimulatedDevice { Type = DEVICE_TYPE.IGLA_M };
        var properties = await AttachAsync(device);

        Assert.Equal((2, 5, 3), (properties.STMVersionProperty.Value.MajorVersion, properties.STMVersionProperty.Value.MinorVersion, properties.STMVersionProperty.Value.PatchVersion));
        Assert.Equal(device.StmRevision, properties.STMRevisionProperty.Value);
        Assert.Equal(device.SerialNumber, properties.DeviceSerialNumberProperty.Value);
        Assert.Equal(device.Descriptor, properties.DescriptorNameProperty.Value);
        Assert.Equal(device.ManufactoryInfo, properties.ManufactoryInfoProperty.Value);
        Assert.False(properties.BootloaderModeProperty.Value);

        var capabilities = await Mediator.GetCurrentDeviceCapabilitiesAsync();
        Assert.Equal(DeviceCaps.Settings | DeviceCaps.AdvancedOptions, capabilities.Caps);
        Assert.True(capabilities.AdvancedOptions.HasFlag(DeviceAdvancedOptionsCaps.ServiceMode | DeviceAdvancedOptionsCaps.PanicButton));
        // Reset to defaults needs STM 3.11 on this type; the stand-in runs 2.5.3.
        Assert.False(capabilities.AdvancedOptions.HasFlag(DeviceAdvancedOptionsCaps.ResetAllSettings));

        device.Descriptor = "LADA VESTA 2020";
        Assert.Equal(DeviceReloadInfoStatus.Success, (await Mediator.ReloadInfoAsync()).Status);
        Assert.Equal("LADA VESTA 2020", (await Mediator.GetCurrentDevicePropertiesAsync())!.DescriptorNameProperty.Value);

        Assert.True((await Mediator.DetachFromCurrentDeviceAsync()).Disposed);
        Assert.Null(await Mediator.GetCurrentDevicePropertiesAsync());
    }

    /// <summary>The settings screen, on a UIMP 2.0 device (IGLA_M) and a UIMP 1.0 one (IGLA2).</summary>
    [Theory]
    [InlineData(DEVICE_TYPE.IGLA_M)]
    [InlineData(DEVICE_TYPE.IGLA2)]
    public async Task SettingsAreReadAndWritten_MissingAndSecuredOnesRefused_AndTheDeviceRestarts(DEVICE_TYPE type)
    {
        var device = new SimulatedDevice { Type = type };
        await AttachAsync(device);
        var stm = SERVER_CODE_TYPE.STM;

        var shock = await Mediator.GetParamAsync(stm, PARAM_ID_TYPE.PARAM_ID_GYRO_SHOCK1_LEVEL);
        Assert.Equal((PARAM_DATA_TYPE.PARAM_DATA_2_BYTE, PARAM_ACCESS_TYPE.PARAM_ACCESS_RW), (shock.ParamType, shock.AccessRight));
        Assert.Equal(BitConverter.GetBytes((short)300), shock.ParamData);
        Assert.Equal([20], (await Mediator.GetParamAsync(stm, PARAM_ID_TYPE.PARAM_ID_AZ_TIME)).ParamData);

        Assert.Equal([45], (await Mediator.SetParamAsync(stm, PARAM_ID_TYPE.PARAM_ID_AZ_TIME, [45])).ParamData);
        Assert.Equal([45], (await Mediator.GetParamAsync(stm, PARAM_ID_TYPE.PARAM_ID_AZ_TIME)).ParamData);
        Assert.Equal([45], device.GetParameter(stm, PARAM_ID_TYPE.PARAM_ID_AZ_TIME)!.Value);

        // The device answers both at once; the program reports either as secured or missing.
        await Assert.ThrowsAsync<InvalidOperationException>(async () => await Mediator.GetParamAsync(stm, PARAM_ID_TYPE.PARAM_ID_MQTT_LOGIN));
        await Assert.ThrowsAsync<InvalidOperationException>(async () => await Mediator.GetParamAsync(stm, PARAM_ID_TYPE.PARAM_ID_PIN));

        Assert.True((await Mediator.StmResetAsync()).Result);
        Assert.Equal(1, device.Restarts);
    }

    [Fact]
    public async Task ADeviceThatStopsAnsweringTimesOutToAFailedResult()
    {
        var device = new SimulatedDevice();
        await AttachAsync(device);

        device.Answering = false;
        await Assert.ThrowsAsync<TimeoutException>(async () => await Mediator.GetParamAsync(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_AZ_TIME));
    }

    /// <summary>The BLE radio power asked of a wired device: its transport has no SLS service.</summary>
    [Fact]
    public async Task RadioPowerOfAWiredDeviceIsNotSupported()
    {
        await AttachAsync(new SimulatedDevice());

        var result = await Mediator.QueryAsync<SetRadioPowerRequest, Result, SetRadioPowerHandler,
            IglaCentralDispatcherBehavior<SetRadioPowerHandler, SetRadioPowerRequest, Result>>(new SetRadioPowerRequest(-8));

        Assert.True(result.ErrorIs<NotSupportedException>());
    }
}
