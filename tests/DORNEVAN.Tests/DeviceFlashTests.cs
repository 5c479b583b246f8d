using System.Net.NetworkInformation;
using System.Text;
using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Api.Firmware;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Bussiness.Logic.Firmware;
using DORNEVAN.Mediator;
using IglaLib.StmX;
using StandIns.Device;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// StmX flashing and classic flashing over USB as DORNEVAN.Presentation.Wpf's flash screens run them: a ConfigureBussinessLayer
/// host, the transports' registration points, the device attached through the mediator, then FlashDeviceStmXAsync /
/// FlashDeviceClassicAsync with the firmware model the loader makes of a test-made file, against the device stand-in.
/// </summary>
[Collection(SerialPortSettingCollection.Name)]
public sealed class DeviceFlashTests : IDisposable
{
    /// <summary>
    /// The HEX below builds this address: its type 04 record sets the upper 16 bits to 0x0800, and
    /// the data records start at offset 0x4000.
    /// </summary>
    private const uint Start = 0x08004000;
    private readonly string dir = Directory.CreateTempSubdirectory("flash").FullName;
    private readonly DeviceTestHost host = new();
    private UsbFront? front;

    public void Dispose()
    {
        host.Dispose();
        front?.Dispose();
        Directory.Delete(dir, true);
    }

    private MediatorService Mediator => host.Mediator;

    /// <summary>The detection screen: scan on USB until the device is discovered, stop, attach to it.</summary>
    private async Task AttachAsync(SimulatedDevice device)
    {
        // The front is kept in a field so that Dispose releases it.
        front = new UsbFront(device);
        DeviceTestHost.Plug(front.SettingEntry);
        // The USB address is the ASCII bytes of the port name.
        await host.AttachAsync(PHY_IFACE_TYPE.PHY_USB, new PhysicalAddress(Encoding.ASCII.GetBytes(front.PortName)));
    }

    private IDisposable ObserveStages<TStage>(List<(TStage, StageStatus)> stages) =>
        Mediator.ObserveNotifications<FlashDeviceStageStatusNotification<TStage>>(n => { lock (stages) stages.Add((n.Stage, n.Status)); });

    /// <summary>A classic firmware as the flash screen gets it: Intel HEX (4 data records, description block, CRC record) through the loader.</summary>
    private async Task<ClassicFirmwareModel> ClassicFirmwareAsync(DEVICE_TYPE type, byte[] image, ushort crc)
    {
        var info = new byte[32];
        BitConverter.GetBytes(0xAABBCCDDu).CopyTo(info, 0);
        info[4] = 1;
        new byte[] { 0x15, 0x03, 0x24, 2, 0, 5, 0, 8, 0, 2, 0 }.CopyTo(info, 7);
        // Byte 27 of the description block holds the device type.
        info[27] = (byte)type;
        var path = Path.Combine(dir, "fw.hex");
        // Data records carry 16 bytes each, and the CRC record is high byte first.
        File.WriteAllLines(path, [
            HexLibTests.HexLine(0x04, 0, 0x08, 0x00),
            .. image.Chunk(16).Select((chunk, i) => HexLibTests.HexLine(0x00, (ushort)(0x4000 + 16 * i), chunk)),
            HexLibTests.HexLine(0x07, 0, info),
            HexLibTests.HexLine(0x06, 0, (byte)(crc >> 8), (byte)crc),
            HexLibTests.HexLine(0x01, 0)]);
        return Assert.IsType<ClassicFirmwareModel>((await FirmwareLoaderService.RunAsync(path)).Model);
    }

    /// <summary>The CRC of the classic image: two's complement of its byte sum.</summary>
    private static ushort Crc(byte[] image) => (ushort)-image.Sum(b => b);

    [Fact]
    public async Task StmXFlashingWritesTheXBinToTheFileSystemAndReboots_TheDeviceInstallsItsFirmware()
    {
        var device = new SimulatedDevice { Type = DEVICE_TYPE.IGLA_X };
        await AttachAsync(device);
        var firmware = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
        // The next test's check refuses this kind of file as revision 0. Here the header, metadata
        // and binaries go to the flash directly, without that check.
        var xbin = XBinFileProvider.CreateFromBytes(FirmwareLoaderTests.XBin(DEVICE_TYPE.IGLA_X, "1.2.3", firmware));
        var stages = new List<(FlashStmXStage, StageStatus)>();
        var progress = new List<double>();
        var packets = 0;

        using (ObserveStages(stages))
        using (Mediator.ObserveNotifications<FlashDeviceProgressStatusNotification>(n => { lock (progress) progress.Add(n.CurrentPacket); }))
        using (Mediator.ObserveNotifications<FlashDeviceMessageStatusNotification>(_ => Interlocked.Increment(ref packets)))
        {
            Assert.True((await Mediator.FlashDeviceStmXAsync(xbin.Header, xbin.Metadata, xbin.Binaries)).IsSuccess);
            // Notifications can come after the flash call returns, so the subscriptions stay open
            // until progress has one entry per packet plus the final 100.
            await DeviceTestHost.Until(() => progress.Count == packets + 1);
        }

        Assert.Equal([
            (FlashStmXStage.InstallingFirmware, StageStatus.InProgress), (FlashStmXStage.InstallingFirmware, StageStatus.Done),
            (FlashStmXStage.WritingBootRecord, StageStatus.InProgress), (FlashStmXStage.WritingBootRecord, StageStatus.Done),
            (FlashStmXStage.Reboot, StageStatus.InProgress), (FlashStmXStage.Reboot, StageStatus.Done)], stages);
        // One report per packet sent, then 100 %.
        Assert.True(packets > 1);
        // The progress values are compared sorted, so their arrival order does not matter. With 4
        // packets they are 25, 50, 75 and 100, followed by the final 100.
        Assert.Equal(Enumerable.Range(1, packets).Select(i => Math.Round(100.0 * i / packets, 6)).Append(100), progress.Order().Select(p => Math.Round(p, 6)));
        Assert.Equal(firmware, device.InstalledFirmware);
        Assert.False(device.InBootloader);
    }

    /// <summary>Firmware file checks with an IGLA X (hardware revision 3) attached: files the flash screen must refuse fail their check with a model.</summary>
    [Fact]
    public async Task ARevision0XBinAndAnXBinForAnotherHardwareRevisionFailTheirCheckWithAModel()
    {
        await AttachAsync(new SimulatedDevice { Type = DEVICE_TYPE.IGLA_X });
        var revision0 = Path.Combine(dir, "rev0.xbin");
        File.WriteAllBytes(revision0, FirmwareLoaderTests.XBin(DEVICE_TYPE.IGLA_X, "1.2.3", [1, 2, 3, 4]));
        var otherHardware = Path.Combine(dir, "hw4.xbin");
        // The file targets hardware revision 4, while the attached IGLA X has revision 3.
        File.WriteAllBytes(otherHardware, BusinessHostTests.XBin(DEVICE_TYPE.IGLA_X, hardwareRevision: 4, firmware: [1, 2, 3, 4]));

        var revision0Check = await Mediator.CheckFirmwareRequirementsAsync(revision0);
        var otherHardwareCheck = await Mediator.CheckFirmwareRequirementsAsync(otherHardware);

        // Each refused file still comes back with a model.
        Assert.Equal(FirmwareValidation.FileIntegrityCheckFailed, revision0Check.Validation);
        Assert.IsType<CheckFirmwareModel>(revision0Check.Model);
        Assert.Equal(FirmwareValidation.ErrorUnsupportedHardwareRevision, otherHardwareCheck.Validation);
        Assert.IsType<CheckFirmwareModel>(otherHardwareCheck.Model);
    }

    /// <summary>On a UIMP 2.0 device (IGLA_M) and a UIMP 1.0 one (IGLA2).</summary>
    [Theory]
    [InlineData(DEVICE_TYPE.IGLA_M)]
    [InlineData(DEVICE_TYPE.IGLA2)]
    public async Task ClassicFlashingErasesWritesAndChecksTheImage_AndTheDeviceRestartsIntoIt(DEVICE_TYPE type)
    {
        var device = new SimulatedDevice { Type = type };
        await AttachAsync(device);
        var image = Enumerable.Range(0, 64).Select(i => (byte)(i * 3)).ToArray();
        var firmware = await ClassicFirmwareAsync(type, image, Crc(image));
        var stages = new List<(FlashClassicStage, StageStatus)>();

        using (ObserveStages(stages))
            Assert.True((await Mediator.FlashDeviceClassicAsync(firmware.FirmwareInfo, firmware.FirmwareBinaries)).IsSuccess);

        FlashClassicStage[] all = [FlashClassicStage.JumpToBootloader, FlashClassicStage.EraseFlash, FlashClassicStage.WriteData, FlashClassicStage.WriteCrc, FlashClassicStage.Reboot];
        Assert.Equal(all.SelectMany(s => new[] { (s, StageStatus.InProgress), (s, StageStatus.Done) }), stages);
        Assert.Equal(image, device.ReadFlash(Start, image.Length));
        Assert.False(device.InBootloader);
    }

    [Fact]
    public async Task ClassicFlashing_ACrcTheDeviceDoesNotConfirmFailsTheFlash_AndTheDeviceStaysInItsBootloader()
    {
        var device = new SimulatedDevice { Type = DEVICE_TYPE.IGLA_M };
        await AttachAsync(device);
        var image = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray();
        // Adding 1 gives a CRC that does not match the image.
        var firmware = await ClassicFirmwareAsync(DEVICE_TYPE.IGLA_M, image, (ushort)(Crc(image) + 1));
        var stages = new List<(FlashClassicStage, StageStatus)>();

        using (ObserveStages(stages))
            Assert.False((await Mediator.FlashDeviceClassicAsync(firmware.FirmwareInfo, firmware.FirmwareBinaries)).IsSuccess);

        // The failure is reported at WriteCrc as the last stage, and no reboot is started, so the
        // device stays in its bootloader.
        Assert.Equal((FlashClassicStage.WriteCrc, StageStatus.Error), stages[^1]);
        Assert.DoesNotContain((FlashClassicStage.Reboot, StageStatus.InProgress), stages);
        Assert.True(device.InBootloader);
    }
}
