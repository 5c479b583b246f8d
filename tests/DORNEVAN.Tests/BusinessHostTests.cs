using System.Text;
using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.Firmware;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using IglaLib;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// DORNEVAN.Bussiness's host registration (ConfigureBussinessLayer) in a host built as DORNEVAN.Presentation.Wpf's App.BuildHostAsync builds it, and
/// Firmware file details and checks through the mediator calls of the flash screen.
/// </summary>
public sealed class BusinessHostTests : IDisposable
{
    /// <summary>
    /// xunit creates an instance for each test, so each test gets its own folder, and Dispose
    /// deletes it.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("bizhost").FullName;
    private readonly IHost host;
    /// <summary>
    /// The last ConfigureServices callback runs after the earlier ones during Build, so this ends
    /// up holding every registration the business layer made.
    /// </summary>
    private IServiceCollection services = null!;

    public BusinessHostTests()
    {
        // What DORNEVAN.Presentation.Wpf registers itself (IEnvironmentService), then the business layer.
        host = new HostBuilder()
            .ConfigureServices((_, s) => s.AddSingleton<IEnvironmentService, DeviceTestHost.TestEnvironment>())
            .ConfigureBussinessLayer(new Version(4, 5, 0, 797), ApplicationBranding.Generic)
            .ConfigureServices((_, s) => services = s)
            .Build();
    }

    public void Dispose()
    {
        host.Dispose();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Resolved from the built host each time it is used.
    /// </summary>
    private MediatorService Mediator => host.Services.GetRequiredService<MediatorService>();

    [Fact]
    public void EveryHandlerAndNotificationOf002IsRegistered_AndEveryRegisteredHandlerBehaviorAndBrokerResolves()
    {
        // Open generic definitions, matched against each registration's interfaces and against its
        // own type.
        Type[] mediatorTypes = [typeof(IQueryHandler<,>), typeof(IQueryBehavior<,,>), typeof(INotificationBroker<>)];
        // Append(t) also counts registrations made under the mediator interface itself, such as a
        // closed INotificationBroker<>, not only classes that implement one.
        var registered = services.Select(d => d.ServiceType)
            .Where(t => t.GetInterfaces().Append(t).Any(i => i.IsGenericType && mediatorTypes.Contains(i.GetGenericTypeDefinition())))
            .ToList();

        // Resolving each one up front means a missing dependency fails here rather than on the
        // first mediator call.
        foreach (var type in registered)
            Assert.NotNull(host.Services.GetRequiredService(type));

        // Abstract types and open generics cannot be constructed, so they are not expected among
        // the registrations.
        var assemblyTypes = typeof(BussinessLayerHostBuilderExtensions).Assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition).ToList();
        var handlers = assemblyTypes.Where(t => t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQueryHandler<,>)));
        // Each concrete notification type needs its closed broker, e.g.
        // INotificationBroker<SomeNotification>.
        var brokers = assemblyTypes.Where(t => typeof(INotification).IsAssignableFrom(t)).Select(t => typeof(INotificationBroker<>).MakeGenericType(t));
        // Whatever is left is a handler or broker with no registration. A handler counts only if
        // it is registered under its own class type.
        Assert.Empty(handlers.Concat(brokers).Except(registered));
    }

    [Fact]
    public async Task Hex_GivesTheClassicModelAndTheDetailsTheFlashScreenShows()
    {
        var path = Write("fw.hex", Hex(DEVICE_TYPE.DEVICE_IGLA_X));

        var model = await Mediator.FirmwareModelAsync(path);
        var check = await Mediator.CheckFirmwareRequirementsAsync(path);

        Assert.Equal((FirmwareType.Classic, FirmwareValidation.Valid), (model.Type, model.Validation));
        Assert.IsType<ClassicFirmwareModel>(model.Firmware);
        Assert.Equal(FirmwareValidation.Valid, check.Validation);
        var details = Assert.IsType<CheckFirmwareModel>(check.Model);
        // The date comes from the bytes 15 03 24 read as hex digits; the versions come from the
        // 16-bit pairs 2,5 and 8,2 written by Hex.
        Assert.Equal((DEVICE_TYPE.DEVICE_IGLA_X, "15.03.2024", "2.5", "8.2"),
            (details.FirmwareType, details.FirmwareVersionDate, Text(details.MinSupportedFlasher), Text(details.NRFMinVersion)));
    }

    [Fact]
    public async Task XBin_GivesTheXBinModelAndItsDetails_AndIsRefusedForAnotherHardwareRevision()
    {
        var path = Write("fw.xbin", XBin(DEVICE_TYPE.IGLA_X2_1, hardwareRevision: 3, firmware: [0xDE, 0xAD, 0xBE, 0xEF]));

        var model = await Mediator.FirmwareModelAsync(path);
        // The file says revision 3, so 3 passes and 4 is refused.
        var check = await Mediator.CheckFirmwareRequirementsAsync(path, HardwareRevision(3));
        var otherRevision = await Mediator.CheckFirmwareRequirementsAsync(path, HardwareRevision(4));

        Assert.Equal((FirmwareType.XBin, FirmwareValidation.Valid), (model.Type, model.Validation));
        Assert.Equal(DEVICE_TYPE.IGLA_X2_1, Assert.IsType<XBinFirmwareModel>(model.Firmware).Metadata.DeviceType);
        Assert.Equal(FirmwareValidation.Valid, check.Validation);
        var details = Assert.IsType<CheckFirmwareModel>(check.Model);
        Assert.Equal((DEVICE_TYPE.IGLA_X2_1, "1.2.3", "IGLA X2", "2.5", "8.2"),
            (details.FirmwareType, details.FirmwareVersion, details.Descriptor, Text(details.MinSupportedFlasher), Text(details.NRFMinVersion)));
        Assert.Equal(FirmwareValidation.ErrorUnsupportedHardwareRevision, otherRevision.Validation);
    }

    /// <summary>
    /// Major and minor only, e.g. "2.5".
    /// </summary>
    private static string Text(FirmwareNumericVersion version) => $"{version.MajorVersion}.{version.MinorVersion}";

    private static Parameters HardwareRevision(int revision)
    {
        var parameters = new Parameters();
        parameters.Add("igla.parameters.hwrevision", revision);
        return parameters;
    }

    private string Write(string name, byte[] bytes)
    {
        var path = Path.Combine(dir, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>
    /// Intel HEX with an STM description block (revision 1: date 15.03.24, flasher 2.5, NRF 8.2, device type) in
    /// the metainformation records (07) and a CRC record (06: CRCCalculator.CRC16 of the firmware, 1 2 3 4 at
    /// 0x08004000 unless given), as the README describes.
    /// </summary>
    internal static byte[] Hex(DEVICE_TYPE deviceType, byte[]? firmware = null)
    {
        // Four bytes are enough to give the CRC record something to cover.
        firmware ??= [1, 2, 3, 4];
        // Covers the firmware bytes only, not the description block.
        var crc = HexLib.CRC.CRCCalculator.CRC16(firmware);
        var info = new byte[32];
        // A four-byte marker at offset 0, in the machine's byte order.
        BitConverter.GetBytes(0xAABBCCDDu).CopyTo(info, 0);
        // Description block revision 1.
        info[4] = 1;
        // The date as day, month and two-digit year, each byte read as hex digits.
        new byte[] { 0x15, 0x03, 0x24 }.CopyTo(info, 7);
        // Four 16-bit values, flasher 2.5 then NRF 8.2.
        new byte[] { 2, 0, 5, 0, 8, 0, 2, 0 }.CopyTo(info, 11);
        // The device type sits at offset 27.
        info[27] = (byte)deviceType;
        static string Record(byte type, ushort address, byte[] data)
        {
            // Byte count, 16-bit address high byte first, record type, then the data.
            byte[] record = [(byte)data.Length, (byte)(address >> 8), (byte)address, type, .. data];
            // The checksum is the two's complement of the byte sum. The end record 00 00 00 01
            // sums to 1, so it ends in FF.
            return ":" + Convert.ToHexString(record) + ((byte)-record.Sum(b => b)).ToString("X2");
        }
        // The 04 record sets the upper address to 0x0800, so the data record at 0x4000 lands at
        // 0x08004000. The CRC record goes high byte first, and the 01 end record comes last.
        return Encoding.ASCII.GetBytes(string.Join("\n", Record(0x04, 0, [0x08, 0x00]), Record(0x00, 0x4000, firmware),
            Record(0x07, 0, info), Record(0x06, 0, [(byte)(crc >> 8), (byte)crc]), Record(0x01, 0, [])));
    }

    /// <summary>
    /// .xbin with metadata revision 1: settings records (id bits 0-10, type bits 13-15) from the preamble to
    /// TERMINATE, then the blobs they point at; the header's CRC-32/POSIX covers everything after it.
    /// </summary>
    internal static byte[] XBin(DEVICE_TYPE deviceType, byte hardwareRevision, byte[] firmware)
    {
        // The name keeps its NUL terminator, so its blob is 8 bytes and the version's is 5.
        byte[] version = "1.2.3"u8.ToArray(), name = "IGLA X2\0"u8.ToArray();
        // The 16-bit key holds the id in the low bits and the type from bit 13 up, written
        // little-endian.
        static byte[] Record(PARAM_ID_TYPE id, PARAM_DATA_TYPE type, params byte[] value) => [.. BitConverter.GetBytes((ushort)((int)id | (int)type << 13)), .. value];
        byte[] settings =
        [
            .. Record(PARAM_ID_TYPE.PARAM_ID_PREAMB, PARAM_DATA_TYPE.PARAM_32_t, BitConverter.GetBytes(0xDEADBEEFu)),
            .. Record(PARAM_ID_TYPE.PAR_STM32_HW_REVISION, PARAM_DATA_TYPE.PARAM_8_t, hardwareRevision),
            .. Record(PARAM_ID_TYPE.PARAM_ID_MIN_FLSH_VER, PARAM_DATA_TYPE.PARAM_16_t, 2, 5),
            .. Record(PARAM_ID_TYPE.PARAM_ID_MIN_NRF_VER, PARAM_DATA_TYPE.PARAM_16_t, 8, 2),
            .. Record(PARAM_ID_TYPE.PARAM_ID_SOFT_VER, PARAM_DATA_TYPE.PARAM_BLB_t, 0, 0, (byte)version.Length, 0),
            .. Record(PARAM_ID_TYPE.PARAM_ID_DSCR_NAME, PARAM_DATA_TYPE.PARAM_BLB_t, (byte)version.Length, 0, (byte)name.Length, 0),
            .. Record(PARAM_ID_TYPE.PARAM_ID_TERMINATE, PARAM_DATA_TYPE.PARAM_DATA_TRIGGER_NA),
            .. version, .. name,
        ];
        // Revision 1, device type, eight zero bytes, the settings length, then the settings and
        // the firmware.
        byte[] body = [.. BitConverter.GetBytes(1u), .. BitConverter.GetBytes((uint)deviceType), .. new byte[8],
            .. BitConverter.GetBytes((uint)settings.Length), .. settings, .. firmware];

        // CRC-32/POSIX: polynomial 0x04C11DB7, most significant bit first, initial value 0, and
        // the result is inverted when written.
        uint crc = 0;
        foreach (var b in body)
        {
            crc ^= (uint)b << 24;
            for (var bit = 0; bit < 8; bit++)
                crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
        }

        // The fixed 20 bytes plus the settings.
        var metadataSize = (uint)(body.Length - firmware.Length);
        // A 28-byte header of zeros, metadata size, firmware length, CRC and zeros. The CRC covers
        // only the body that follows it.
        return [.. new byte[4], .. BitConverter.GetBytes(metadataSize), .. BitConverter.GetBytes((uint)firmware.Length),
            .. BitConverter.GetBytes(~crc), .. new byte[8], .. body];
    }
}
