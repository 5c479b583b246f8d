using System.Net.NetworkInformation;
using System.Text;
using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using StandIns.Device;
using StandIns.Keys;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// The Calculate tab: autostart data, remote autostart training and the key calculation through the
/// remote service, as the mediator calls of DORNEVAN.Presentation.Wpf run them on a ConfigureBussinessLayer host attached over USB to
/// the device stand-in, its key service settings pointing at the key service stand-in.
/// </summary>
[Collection(SerialPortSettingCollection.Name)]
public sealed class KeyCalculationTests : IDisposable
{
    private const uint SupportedDescriptor = 1001;
    // The screen offers key calculation to the IGLA X family, whose input depends on the autostart control mode.
    private readonly SimulatedDevice device = new() { Type = DEVICE_TYPE.IGLA_X };
    private readonly KeyService service = new([SupportedDescriptor]);
    private readonly UsbFront front;
    private readonly DeviceTestHost host;
    private readonly List<(CalculationStage, StageStatus)> stages = [];

    public KeyCalculationTests()
    {
        front = new UsbFront(device);
        DeviceTestHost.Plug(front.SettingEntry);
        host = new DeviceTestHost(new() { ["gsmatlassettings:BaseAddress"] = service.BaseAddress.ToString() });
        Mediator.ObserveNotifications<FlashDeviceStageStatusNotification<CalculationStage>>(n => stages.Add((n.Stage, n.Status)));
    }

    public void Dispose()
    {
        host.Dispose();
        front.Dispose();
        service.Dispose();
    }

    private MediatorService Mediator => host.Mediator;

    private byte[] Parameter(PARAM_ID_TYPE id) => device.GetParameter(SERVER_CODE_TYPE.STM, id)!.Value;

    /// <summary>The detection screen: scan on USB until the device is discovered, stop, attach to it.</summary>
    private Task AttachAsync() => host.AttachAsync(PHY_IFACE_TYPE.PHY_USB, new PhysicalAddress(Encoding.ASCII.GetBytes(front.PortName)));

    [Fact]
    public async Task StatusTab_ReadsTheDescriptorAndTheAutostartInAndOutData_AndTheStandardDataInControlMode()
    {
        await AttachAsync();

        var data = await Mediator.AutostartDataAsync(AutostartDataFlags.All);
        device.SetParameter(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_AZ_CTL_MODE, DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_2_BYTE, (long)AZ_CTL_MODE.AZ_CTL_MODE_CONTROL));
        var controlled = await Mediator.AutostartDataAsync(AutostartDataFlags.In);

        Assert.Equal((AutostartDataFlags.All, SupportedDescriptor), (data.Flags, data.Id));
        Assert.Equal(Parameter(PARAM_ID_TYPE.PARAM_ID_AZL_IN), data.In);
        Assert.Equal(Parameter(PARAM_ID_TYPE.PARAM_ID_AZL_OUT), data.Out);
        Assert.Equal(Parameter(PARAM_ID_TYPE.PARAM_ID_AZL_STD), controlled.In);
    }

    [Fact]
    public async Task RemoteAutostartTraining_PutsTheDeviceInTrainingMode()
    {
        await AttachAsync();

        Assert.Equal(RemoteAutostartTrainingResponse.Success, await Mediator.AutostartTrainingAsync());
        Assert.True(device.AutostartTraining);
    }

    [Fact]
    public async Task KeyCalculation_GoesThroughEveryStage_AndTheDeviceGetsTheServicesOutputData()
    {
        await AttachAsync();

        Assert.True((await Mediator.KeyCalculateAsync()).IsSuccess);

        CalculationStage[] order = [CalculationStage.DataRead, CalculationStage.WaitingBeforeCalc, CalculationStage.Calculating, CalculationStage.WriteData];
        Assert.Equal([.. order.SelectMany(s => new[] { (s, StageStatus.InProgress), (s, StageStatus.Done) }), (CalculationStage.Complete, StageStatus.Done)], stages);
        Assert.Equal(KeyService.Calculate(SupportedDescriptor, Parameter(PARAM_ID_TYPE.PARAM_ID_AZL_IN)), Parameter(PARAM_ID_TYPE.PARAM_ID_AZL_OUT));
    }

    [Fact]
    public async Task KeyCalculation_OfADescriptorTheServiceDoesNotSupport_FailsWithTheServicesError()
    {
        device.SetParameter(SERVER_CODE_TYPE.STM, PARAM_ID_TYPE.PARAM_ID_ASTRT1_ID, DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_4_BYTE, 777));
        await AttachAsync();
        var output = Parameter(PARAM_ID_TYPE.PARAM_ID_AZL_OUT);

        var result = await Mediator.KeyCalculateAsync();

        Assert.Contains("result 201 (AlgoNotSupported)", result.Exception!.Message);
        Assert.Equal((CalculationStage.WaitingBeforeCalc, StageStatus.Error), stages[^1]);
        Assert.Equal(output, Parameter(PARAM_ID_TYPE.PARAM_ID_AZL_OUT));
    }
}
