using System.IO.Compression;
using System.Net.NetworkInformation;
using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using IglaLib;
using StandIns.Device;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// Detection over BLE, attach (properties, detach) over BLE, NRF firmware over secure DFU and the BLE services and
/// the handlers no screen sends yet as the app runs them: a host built with
/// ConfigureBussinessLayer, the registration points registered as DORNEVAN.Presentation.Wpf's App does, the MediatorService calls,
/// against the device stand-in behind its BLE dongle front.
/// </summary>
[Collection(SerialPortSettingCollection.Name)]
public sealed class DeviceBleTests : IDisposable
{
    private readonly DeviceTestHost host = new();
    /// <summary>
    /// Each test gets its own temporary directory for the DFU package, and Dispose deletes it
    /// together with its contents.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("bledfu").FullName;
    /// <summary>
    /// This stays null until Plug runs, which is why Dispose uses ?.
    /// </summary>
    private BleFront? front;

    public void Dispose()
    {
        // The host is torn down before the front, while the dongle it was using still exists.
        host.Dispose();
        front?.Dispose();
        Directory.Delete(dir, true);
    }

    private MediatorService Mediator => host.Mediator;

    /// <summary>Plugs the dongle in with the device in range.</summary>
    private BleFront Plug(SimulatedDevice device)
    {
        // Each test plugs only once, so the front that Dispose releases is this one.
        front = new BleFront(device);
        // The dongle's setting entry is registered the way App registers it, so that the host's
        // BLE transport finds it.
        DeviceTestHost.Plug(front.SettingEntry);
        return front;
    }

    /// <summary>
    /// The detection screen on BLE: scan until the device is listed and its discovery is done, stop, attach to it.
    /// </summary>
    private async Task<IDeviceProperties> AttachAsync(SimulatedDevice device)
    {
        var listed = await ScanAsync(Plug(device));
        // Scanning is stopped before the attach, as the detection screen does.
        await Mediator.StopScanningForDevicesAsync();
        // The address comes from the scan result, which ScanAsync has already checked against the
        // dongle's address.
        Assert.True((await Mediator.AttachToDeviceAsync(PHY_IFACE_TYPE.BLE, listed.DeviceAddress)).Success);
        return (await Mediator.GetCurrentDevicePropertiesAsync())!;
    }

    /// <summary>A request no screen sends yet, sent the way MediatorServiceExtensions sends device requests.</summary>
    private ValueTask<TResponse> SendAsync<TQuery, TResponse, THandler>(TQuery request)
        where TQuery : IQuery<TResponse>
        where THandler : IQueryHandler<TQuery, TResponse>
        => Mediator.QueryAsync<TQuery, TResponse, THandler, IglaCentralDispatcherBehavior<THandler, TQuery, TResponse>>(request);

    /// <summary>The flash screen with a Nordic DFU package: its model, then the NRF flash request.</summary>
    private async Task<Result> FlashNrfAsync(string package)
    {
        // IsType fails the test if the loader takes the package for some other kind of firmware.
        var model = Assert.IsType<NordicDFUFirmwareModel>((await Mediator.FirmwareModelAsync(package)).Firmware);
        return await SendAsync<FlashDeviceNRFRequest, Result, FlashDeviceNRFHandler>(new FlashDeviceNRFRequest(model.Archive, model.Manifest));
    }

    /// <summary>A DFU package (.zip): manifest.json naming the application's init packet and firmware.</summary>
    private (string Path, byte[] Init, byte[] Firmware) DfuPackage()
    {
        // The two arrays differ in size and content, so an init packet and firmware that are
        // swapped or cut short fail the comparison.
        byte[] init = [.. Enumerable.Range(0, 141).Select(i => (byte)(i * 7))], firmware = [.. Enumerable.Range(0, 4300).Select(i => (byte)(i * 31 >> 3))];
        var path = Path.Combine(dir, "app_dfu.zip");
        // The archive is written when zip is disposed at the end of this method, before the caller
        // reads the path.
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        // The manifest names app.bin and app.dat, so the entries must carry exactly those names.
        foreach (var (name, bytes) in new[] { ("manifest.json", """{"manifest":{"application":{"bin_file":"app.bin","dat_file":"app.dat"}}}"""u8.ToArray()), ("app.dat", init), ("app.bin", firmware) })
        {
            // Each entry stream is disposed before the next one is created, because a ZipArchive
            // in Create mode allows only one open entry at a time.
            using var stream = zip.CreateEntry(name).Open();
            stream.Write(bytes);
        }

        return (path, init, firmware);
    }

    private async Task<IDeviceProperties> ScanAsync(BleFront dongle)
    {
        // Its discovery is over once the program has left the device and scans again.
        var listed = (await host.ScanAsync(PHY_IFACE_TYPE.BLE, p => p.DeviceStatusProperty.Value == DeviceStatusDesc.Success && !dongle.Connected && dongle.Scanning)).Properties;
        // The listed address must be the dongle front's address for the device.
        Assert.Equal(new PhysicalAddress(dongle.Address), listed.DeviceAddress);
        return listed;
    }

    [Fact]
    public async Task ScanningReportsTheDeviceWithItsNameTypeAndSignal_AndTheDongleStatus()
    {
        var statuses = new List<CurrentDeviceManagerStatusChangeNotification>();
        // Notifications arrive on other threads, so the list is locked both here and where it is
        // read.
        using var subscription = Mediator.ObserveNotifications<CurrentDeviceManagerStatusChangeNotification>(n => { lock (statuses) statuses.Add(n); });

        // An RSSI of -61 checks that the advertised value reaches QualityOfSignalProperty
        // unchanged.
        var listed = await ScanAsync(Plug(new SimulatedDevice { Type = DEVICE_TYPE.IGLA_X, Rssi = -61 }));
        await Mediator.StopScanningForDevicesAsync();

        Assert.Equal(DEVICE_TYPE.IGLA_X, listed.NRFDeviceType.DeviceType);
        Assert.Equal(DeviceTypeRoutine.AdvertisingName(DEVICE_TYPE.IGLA_X), listed.DeviceAdvertisingNameProperty.Value);
        Assert.Equal(-61, listed.QualityOfSignalProperty.Value);
        lock (statuses)
            Assert.Contains(statuses, s => s.Inteface == PHY_IFACE_TYPE.BLE && s.CurrentStatus == DeviceManagerStatus.Ready);
    }

    [Fact]
    public async Task AttachReadsTheDeviceAndItsDeviceInformationService_AndDetachReleasesIt()
    {
        var device = new SimulatedDevice { Type = DEVICE_TYPE.IGLA_X, NrfVersion = new(8, 4, 1), NrfRevision = new(2023, 2, 17) };
        var properties = await AttachAsync(device);

        Assert.Equal((8, 4, 1), (properties.NRFVersionProperty.Value.MajorVersion, properties.NRFVersionProperty.Value.MinorVersion, properties.NRFVersionProperty.Value.PatchVersion));
        Assert.Equal(device.NrfRevision, properties.NRFRevisionProperty.Value);
        Assert.Equal((2, 5, 3), (properties.STMVersionProperty.Value.MajorVersion, properties.STMVersionProperty.Value.MinorVersion, properties.STMVersionProperty.Value.PatchVersion));
        Assert.Equal(device.SerialNumber, properties.DeviceSerialNumberProperty.Value);
        Assert.Equal(device.Descriptor, properties.DescriptorNameProperty.Value);
        // Connected follows the BLE link: it is held while attached and dropped by the detach.
        Assert.True(front!.Connected);

        Assert.True((await Mediator.DetachFromCurrentDeviceAsync()).Disposed);
        Assert.Null(await Mediator.GetCurrentDevicePropertiesAsync());
        Assert.False(front.Connected);
    }

    [Fact]
    public async Task FlashNrfSwitchesTheDeviceToItsBootloader_AndUploadsInitPacketAndFirmware()
    {
        var device = new SimulatedDevice { Type = DEVICE_TYPE.IGLA_X };
        await AttachAsync(device);
        var (package, init, firmware) = DfuPackage();

        var result = await FlashNrfAsync(package);

        Assert.True(result.IsSuccess, result.Exception?.ToString());
        Assert.Equal(init, device.Dfu.InitPacket);
        Assert.Equal(firmware, device.Dfu.Firmware);
        Assert.False(front!.InBootloader);
    }

    [Fact]
    public async Task ABootloaderThatNeverAdvertisesFailsTheFlash_WithAResultAndAnErrorStage()
    {
        var device = new SimulatedDevice { Type = DEVICE_TYPE.IGLA_X };
        await AttachAsync(device);
        // The bootloader never shows up in scans, so the program cannot find the device after the
        // switch.
        front!.BootloaderAdvertises = false;
        var stages = new List<(FlashNRFStage, StageStatus)>();
        using var subscription = Mediator.ObserveNotifications<FlashDeviceStageStatusNotification<FlashNRFStage>>(n => { lock (stages) stages.Add((n.Stage, n.Status)); });

        // The search for the bootloader gives up after 10 s.
        var result = await FlashNrfAsync(DfuPackage().Path);

        Assert.False(result.IsSuccess);
        lock (stages) Assert.Contains((FlashNRFStage.StageBootloaderEnabling, StageStatus.Error), stages);
    }

    [Fact]
    public async Task AWrongDfuChecksumMakesTheUploadRetry_ThenFailWithAResult()
    {
        var device = new SimulatedDevice { Type = DEVICE_TYPE.IGLA_X };
        await AttachAsync(device);
        device.Dfu.WrongChecksum = true;

        var result = await FlashNrfAsync(DfuPackage().Path);

        Assert.False(result.IsSuccess);
        // Three command objects means the upload was tried three times before the flash gave up,
        // and no firmware was stored.
        Assert.Equal(3, device.Dfu.CommandObjectsCreated);
        Assert.Empty(device.Dfu.Firmware);

        // The device stays in its bootloader, which scanning lists in DFU mode.
        var listed = (await host.ScanAsync(PHY_IFACE_TYPE.BLE, _ => true)).Properties;
        // The device is listed at the bootloader's address, not at the application's.
        Assert.Equal(new PhysicalAddress(front!.BootloaderAddress), listed.DeviceAddress);
        Assert.True(listed.BootloaderModeProperty.Value);
        Assert.Equal(DEVICE_TYPE.IGLA_X, listed.NRFDeviceType.DeviceType);
    }

    [Fact]
    public async Task BatteryEmergencyLevelRadioPowerAndTagInformationGoThroughTheDevicesBleServices()
    {
        var device = new SimulatedDevice { Type = DEVICE_TYPE.IGLA_X, BatteryEmergencyLevel = 15 };
        await AttachAsync(device);

        var level = await SendAsync<GetBatteryEmergencyLevelRequest, Result<BatteryEmergencyLevel>, GetBatteryEmergencyLevelHandler>(GetBatteryEmergencyLevelRequest.Default);
        Assert.Equal(15, level.Value!.Level);
        Assert.True((await SendAsync<SetBatteryEmergencyLevelRequest, Result, SetBatteryEmergencyLevelHandler>(new SetBatteryEmergencyLevelRequest(30))).IsSuccess);
        Assert.Equal(30, device.BatteryEmergencyLevel);
        Assert.True((await SendAsync<SetRadioPowerRequest, Result, SetRadioPowerHandler>(new SetRadioPowerRequest(-8))).IsSuccess);
        Assert.Equal(-8, device.RadioPower);

        Assert.True((await SendAsync<TisSupportRequest, Result, TisSupportHandler>(TisSupportRequest.Default)).IsSuccess);
        var tags = new List<(int, int, int, int)>();
        using var subscription = Mediator.ObserveNotifications<TagInformationServiceNotification>(n => { lock (tags) tags.Add((n.Number, n.Rssi, n.Battery, n.TagType)); });
        Assert.True((await SendAsync<TisListeningRequest, Result, TisListeningHandler>(TisListeningRequest.Start)).IsSuccess);
        // These are two readings of the same tag that differ only in RSSI, and both must be
        // reported, in this order.
        device.Tag = new TagReading(3, -70, 90, 1);
        device.Tag = new TagReading(3, -64, 90, 1);
        // This polls every 50 ms, up to DeviceTestHost.Patience, for the second reading.
        for (var deadline = DateTime.UtcNow + DeviceTestHost.Patience; DateTime.UtcNow < deadline; await Task.Delay(50))
            lock (tags) if (tags.Contains((3, -64, 90, 1))) break;
        // Distinct lets a reading be reported more than once, but the order of the first reports
        // must still match.
        lock (tags) Assert.Equal([(3, -70, 90, 1), (3, -64, 90, 1)], tags.Distinct());
        Assert.True((await SendAsync<TisListeningRequest, Result, TisListeningHandler>(TisListeningRequest.Stop)).IsSuccess);
    }

    [Fact]
    public async Task CarConfigurationAndAutostartResetDataAreReadAndWrittenOverBle()
    {
        var device = new SimulatedDevice { Type = DEVICE_TYPE.IGLA_X };
        var stm = SERVER_CODE_TYPE.STM;
        // The value has four distinct bytes, so reading them in the wrong order is caught.
        device.SetParameter(stm, PARAM_ID_TYPE.PARAM_ID_DESCR_CONFIG_ID, DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_4_BYTE, 0x1A2B3C4D, PARAM_ACCESS_TYPE.PARAM_ACCESS_RO));
        device.SetParameter(stm, PARAM_ID_TYPE.PARAM_ID_DESCR_CONFIG_NAME, DeviceParameter.Text("LADA VESTA 2020"));
        // Autostart controlled by the car's standard system: its standard block is reset instead of the input.
        device.SetParameter(stm, PARAM_ID_TYPE.PARAM_ID_AZ_CTL_MODE, DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_2_BYTE, (long)AZ_CTL_MODE.AZ_CTL_MODE_STD_AZ));
        // STD and OUT start non-zero so that the reset's 0 shows.
        device.SetParameter(stm, PARAM_ID_TYPE.PARAM_ID_AZL_STD, new DeviceParameter(PARAM_DATA_TYPE.PARAM_DATA_BLOB, PARAM_ACCESS_TYPE.PARAM_ACCESS_RW, [5, 6]));
        device.SetParameter(stm, PARAM_ID_TYPE.PARAM_ID_AZL_OUT, new DeviceParameter(PARAM_DATA_TYPE.PARAM_DATA_BLOB, PARAM_ACCESS_TYPE.PARAM_ACCESS_RW, [7, 8]));
        await AttachAsync(device);

        var configuration = await SendAsync<CarConfigurationRequest, Result<CarConfigurationResponse>, CarConfigurationHandler>(CarConfigurationRequest.Default);
        Assert.Equal(new CarConfigurationResponse(0x1A2B3C4D, "LADA VESTA 2020"), configuration.Value);

        var reset = await SendAsync<AutostartResetDataRequest, Result<AutostartDataFlags>, AutostartResetDataHandler>(new AutostartResetDataRequest(AutostartDataFlags.In | AutostartDataFlags.Out));
        Assert.Equal(AutostartDataFlags.In | AutostartDataFlags.Out, reset.Value);
        Assert.Equal([0], device.GetParameter(stm, PARAM_ID_TYPE.PARAM_ID_AZL_STD)!.Value);
        Assert.Equal([0], device.GetParameter(stm, PARAM_ID_TYPE.PARAM_ID_AZL_OUT)!.Value);
        // AZL_IN keeps its value, even though the In flag was asked for and is reported back.
        Assert.NotEqual([0], device.GetParameter(stm, PARAM_ID_TYPE.PARAM_ID_AZL_IN)!.Value);
    }
}
