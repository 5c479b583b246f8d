using Author.GlobalConf;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using StandIns.Device;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>
/// The advanced options screen: the MediatorService calls of DORNEVAN.Presentation.Wpf's AdvancedOptionsViewModel and its
/// executing view-models, on the host and USB attach of <see cref="DeviceUsbTests"/>, against the device stand-in;
/// UIMP 2.0 (IGLA_M) and, where the program has a UIMP 1.0 path, IGLA2.
/// </summary>
[Collection(SerialPortSettingCollection.Name)]
public sealed class DeviceAdvancedOptionsTests : IDisposable
{
    private const SERVER_CODE_TYPE Stm = SERVER_CODE_TYPE.STM;
    /// <summary>
    /// Each test builds its own host and USB attach through DeviceUsbTests, and Dispose releases
    /// them, so no device state carries from one test to the next.
    /// </summary>
    private readonly DeviceUsbTests usb = new();

    public void Dispose() => usb.Dispose();

    private MediatorService Mediator => usb.Mediator;

    private static byte[] Value(SimulatedDevice device, SERVER_CODE_TYPE node, PARAM_ID_TYPE id) => device.GetParameter(node, id)!.Value;

    /// <summary>
    /// IGLA_M is the default because it takes the UIMP 2.0 path; the theories also pass IGLA2 for
    /// the UIMP 1.0 path.
    /// </summary>
    private async Task<SimulatedDevice> AttachAsync(DEVICE_TYPE type = DEVICE_TYPE.IGLA_M)
    {
        var device = new SimulatedDevice { Type = type };
        await usb.AttachAsync(device);
        return device;
    }

    [Theory]
    [InlineData(DEVICE_TYPE.IGLA_M)]
    [InlineData(DEVICE_TYPE.IGLA2)]
    public async Task ResetUserSettingsRestoresTheChangeableOnes_ResetAllSettingsEveryOne(DEVICE_TYPE type)
    {
        var device = await AttachAsync(type);
        // This is changed through the mediator so the reset has something other than its default
        // of 20 to restore.
        await Mediator.SetParamAsync(Stm, PARAM_ID_TYPE.PARAM_ID_AZ_TIME, [45]);
        device.SetParameter(SERVER_CODE_TYPE.NRF, PARAM_ID_TYPE.PARAM_ID_DESCR_CONFIG_ID, DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, 5));
        // Although the first reset sends the Password flag, it leaves this PIN at 9999. Only
        // ResetUserSettingsFlags.All brings it back to 1234.
        device.SetParameter(Stm, PARAM_ID_TYPE.PARAM_ID_PIN, DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_4_BYTE, 9999, PARAM_ACCESS_TYPE.PARAM_ACCESS_NO));

        // ResetUserSettingsExecutingViewModel, then ResetAllSettingsExecutingViewModel (30 s each)
        Assert.True((await Mediator.ResetUserSettingsAsync(TimeSpan.FromSeconds(30), ResetUserSettingsFlags.UserSettings | ResetUserSettingsFlags.Password)).Result);
        Assert.Equal([20], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_AZ_TIME));
        Assert.Equal([1], Value(device, SERVER_CODE_TYPE.NRF, PARAM_ID_TYPE.PARAM_ID_DESCR_CONFIG_ID));
        Assert.Equal(BitConverter.GetBytes(9999), Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_PIN));

        Assert.True((await Mediator.ResetUserSettingsAsync(TimeSpan.FromSeconds(30), ResetUserSettingsFlags.All)).Result);
        Assert.Equal(BitConverter.GetBytes(1234), Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_PIN));
    }

    /// <summary>Key fobs (KeyFobsPairingModeViewModel), then phones with the radio's HID mode (PhonesPairingModeViewModel), then the detach the pairing popup ends with.</summary>
    [Fact]
    public async Task KeyFobAndPhonePairingPutTheRadioInItsPairingMode()
    {
        var device = await AttachAsync();

        Assert.True((await Mediator.KeyFobsPairingModeAsync(KeyFobsPairing.Set)).IsInPairingMode);
        Assert.Equal(CMD_NRF_ID_MODE_TYPE.CMD_NRF_ID_MODE_ADD_TAG_BONDING, device.NrfMode);

        Assert.Equal(RadioHidState.On, await Mediator.RadioHidStateAsync());
        // The phone step sends Cancell on the key fob request. The radio leaves tag bonding but
        // stays in a pairing mode, now for smartphones.
        Assert.True((await Mediator.KeyFobsPairingModeAsync(KeyFobsPairing.Cancell)).IsInPairingMode);
        Assert.Equal(CMD_NRF_ID_MODE_TYPE.CMD_NRF_ID_MODE_ADD_SMARTPHONE, device.NrfMode);

        // The pairing popup ends with this detach, and Disposed confirms the attach was released.
        Assert.True((await Mediator.DetachFromCurrentDeviceAsync()).Disposed);
    }

    [Fact]
    public async Task ARadioWithoutAKnownHidModeIsIncompatibleWithPhonePairing()
    {
        var device = await AttachAsync();
        // This is a HID mode value the program does not recognise, so the state is Incompatible
        // rather than On.
        device.SetParameter(SERVER_CODE_TYPE.NRF, PARAM_ID_TYPE.PARAM_ID_HID_MODE, DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_1_BYTE, 7));

        Assert.Equal(RadioHidState.Incompatible, await Mediator.RadioHidStateAsync());
    }

    [Fact]
    public async Task ServiceModeOnAndOffChangesTheParameter()
    {
        var device = await AttachAsync();

        Assert.Equal(ServiceModeResponse.Success, await Mediator.ServiceModeAsync(ServiceModeType.EnterServiceModeType1));
        Assert.Equal((byte)SERVICE_MODE_TYPE.SERVICE_MODE_ON, Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_SERVICE_MODE)[0]);

        Assert.Equal(ServiceModeResponse.Success, await Mediator.ServiceModeAsync(ServiceModeType.DisableServiceMode));
        Assert.Equal((byte)SERVICE_MODE_TYPE.SERVICE_MODE_OFF, Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_SERVICE_MODE)[0]);
    }

    [Fact]
    public async Task ADeviceThatKeepsItsModeFailsTheServiceModeSwitch()
    {
        var device = await AttachAsync();
        // The parameter is two bytes wide and read-only, so the write is refused, the switch
        // reports Error and the value stays [0, 0].
        device.SetParameter(Stm, PARAM_ID_TYPE.PARAM_ID_SERVICE_MODE, DeviceParameter.Number(PARAM_DATA_TYPE.PARAM_DATA_2_BYTE, 0, PARAM_ACCESS_TYPE.PARAM_ACCESS_RO));

        Assert.Equal(ServiceModeResponse.Error, await Mediator.ServiceModeAsync(ServiceModeType.EnterServiceModeType1));
        Assert.Equal([0, 0], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_SERVICE_MODE));
    }

    /// <summary>
    /// IgnoreButtonLearningSwitchExecutingViewModel (Init), the popup's poll (Get) and stop (Cancell), then
    /// IgnoreButtonCleanViewModel (Set).
    /// </summary>
    [Theory]
    [InlineData(DEVICE_TYPE.IGLA_M)]
    [InlineData(DEVICE_TYPE.IGLA2)]
    public async Task IgnoreButtonLearningStartsPollsAndStops_AndClearEmptiesTheList(DEVICE_TYPE type)
    {
        var device = await AttachAsync(type);

        var started = await Mediator.IgnoreButtonRequest(IgnoreButtonMode.Init);
        // Blocked is the status while learning runs, and 30 is the timeout handed to the popup.
        Assert.Equal((IgnoreModeStatus.Blocked, 30), (started.Status, started.Timeout));
        Assert.True(device.IgnoreButtonLearning);
        Assert.Equal(IgnoreModeStatus.Blocked, (await Mediator.IgnoreButtonRequest(IgnoreButtonMode.Get)).Status);

        Assert.Equal(IgnoreModeStatus.Success, (await Mediator.IgnoreButtonRequest(IgnoreButtonMode.Cancell)).Status);
        Assert.False(device.IgnoreButtonLearning);
        // After the stop the ignore-button parameter holds 1. The later Set clears it to 0.
        Assert.Equal([1], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_PIN_BTN_IGNOR));
        // a poll after the run ended on the device ends the popup
        Assert.Equal(IgnoreModeStatus.Timeout, (await Mediator.IgnoreButtonRequest(IgnoreButtonMode.Get)).Status);

        // IgnoreButtonCleanViewModel sends Set as its clear request, and it returns the parameter
        // to 0.
        Assert.Equal(IgnoreModeStatus.Success, (await Mediator.IgnoreButtonRequest(IgnoreButtonMode.Set)).Status);
        Assert.Equal([0], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_PIN_BTN_IGNOR));
    }

    /// <summary>PanicButtonLearningExecutingViewModel, then PanicButtonCleanExecutingViewModel.</summary>
    [Theory]
    [InlineData(DEVICE_TYPE.IGLA_M)]
    [InlineData(DEVICE_TYPE.IGLA2)]
    public async Task PanicButtonLearningLearnsThePressedButton_AndResetForgetsIt(DEVICE_TYPE type)
    {
        var device = await AttachAsync(type);
        device.PressedButton = 3;

        Assert.Equal(SosButtonResponse.Done, await Mediator.SosButtonAsync(SosButtonMode.Learning));
        Assert.Equal([3], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_ALARM_BTN));

        Assert.Equal(SosButtonResponse.Done, await Mediator.SosButtonAsync(SosButtonMode.Reset));
        Assert.Equal([0xFF], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_ALARM_BTN));
    }

    [Fact]
    public async Task PanicButtonLearningIsRefusedWhileTheIgnoreButtonLearningRuns()
    {
        var device = await AttachAsync();
        // The ignore-button run is left going so that the panic learning meets it.
        await Mediator.IgnoreButtonRequest(IgnoreButtonMode.Init);

        // The request is refused without a write, so the alarm button keeps its starting 0xFF.
        Assert.Equal(SosButtonResponse.Error, await Mediator.SosButtonAsync(SosButtonMode.Learning));
        Assert.Equal([0xFF], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_ALARM_BTN));
    }

    /// <summary>AdvancedOptionsViewModel's status reload around UserWarningButtonLearn/CleanExecutingViewModel.</summary>
    [Theory]
    [InlineData(DEVICE_TYPE.IGLA_M)]
    [InlineData(DEVICE_TYPE.IGLA2)]
    public async Task WarningButtonLearnSetsItsStatus_AndCleanUnsetsIt(DEVICE_TYPE type)
    {
        var device = await AttachAsync(type);
        Assert.Equal(UserWarningButtonStatus.Unset, (await Mediator.UserWarningButtonAsync(UserWarningButtonMode.Status)).ButtonStatus);

        Assert.Equal(UserWarningButtonResult.Ok, (await Mediator.UserWarningButtonAsync(UserWarningButtonMode.Learn)).Result);
        // Learn writes 1 to the STM parameter, and Status then reads that as Active.
        Assert.Equal([1], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_USER_WARNING_BTN));
        Assert.Equal(UserWarningButtonStatus.Active, (await Mediator.UserWarningButtonAsync(UserWarningButtonMode.Status)).ButtonStatus);

        Assert.Equal(UserWarningButtonResult.Ok, (await Mediator.UserWarningButtonAsync(UserWarningButtonMode.Clean)).Result);
        Assert.Equal(UserWarningButtonStatus.Unset, (await Mediator.UserWarningButtonAsync(UserWarningButtonMode.Status)).ButtonStatus);
    }

    [Fact]
    public async Task ADeviceWithoutAWarningButtonCannotCleanIt_AndHasNoStatus()
    {
        var device = await AttachAsync();
        device.SetParameter(Stm, PARAM_ID_TYPE.PARAM_ID_USER_WARNING_BTN, null);

        // Both calls answer with a status value instead of failing: NotSupported for Clean and
        // NotAvailable for Status.
        Assert.Equal(UserWarningButtonResult.NotSupported, (await Mediator.UserWarningButtonAsync(UserWarningButtonMode.Clean)).Result);
        Assert.Equal(UserWarningButtonStatus.NotAvailable, (await Mediator.UserWarningButtonAsync(UserWarningButtonMode.Status)).ButtonStatus);
    }

    /// <summary>The alternative service button (no DORNEVAN.Presentation.Wpf screen sends it): training, then cleaning, each with the status before.</summary>
    [Fact]
    public async Task AlternativeServiceButtonTrainingLearnsIt_AndCleaningForgetsIt()
    {
        var device = await AttachAsync();

        // With Status added, Training reports the state before training, which is Unset here,
        // while the parameter afterwards holds 1.
        var trained = await AlternativeServiceButtonAsync(UserAlternativeServiceButtonMode.Training | UserAlternativeServiceButtonMode.Status);
        Assert.Equal((UserAlternativeServiceButtonResult.Success, UserAlternativeServiceButtonStatus.Unset), (trained.Result, trained.ButtonStatus));
        Assert.Equal([1], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_ALT_SERV_BTN));

        // Erase likewise reports Set, the state training left, and then writes 0xFF.
        var cleaned = await AlternativeServiceButtonAsync(UserAlternativeServiceButtonMode.Erase | UserAlternativeServiceButtonMode.Status);
        Assert.Equal((UserAlternativeServiceButtonResult.Success, UserAlternativeServiceButtonStatus.Set), (cleaned.Result, cleaned.ButtonStatus));
        Assert.Equal([0xFF], Value(device, Stm, PARAM_ID_TYPE.PARAM_ID_ALT_SERV_BTN));
    }

    private async Task<UserAlternativeServiceButtonResponse> AlternativeServiceButtonAsync(UserAlternativeServiceButtonMode mode)
    {
        // The handler and IglaCentralDispatcherBehavior are named explicitly, which is how the
        // other device requests are dispatched.
        var result = await Mediator.QueryAsync<UserAlternativeServiceButtonRequest, Result<UserAlternativeServiceButtonResponse>, UserAlternativeServiceButtonHandler,
            IglaCentralDispatcherBehavior<UserAlternativeServiceButtonHandler, UserAlternativeServiceButtonRequest, Result<UserAlternativeServiceButtonResponse>>>(new(mode));
        return result.Value!;
    }

    /// <summary>DFUModeSwitchViewModel: the radio goes to its BLE bootloader; a radio that refuses stays where it is.</summary>
    [Fact]
    public async Task SwitchToDfuPutsTheRadioInItsBootloader_ARefusingRadioFailsIt()
    {
        var device = await AttachAsync();
        device.RefusedModes.Add(CMD_NRF_ID_MODE_TYPE.CMD_NRF_ID_MODE_BOOT_BLE);
        Assert.Equal(DFUModeSwitchResponse.Error, await Mediator.DFUModeSwitchAsync());
        Assert.Equal(CMD_NRF_ID_MODE_TYPE.CMD_NRF_ID_MODE_NORMAL, device.NrfMode);

        // With the refusal removed, the same request succeeds.
        device.RefusedModes.Clear();
        Assert.Equal(DFUModeSwitchResponse.Ok, await Mediator.DFUModeSwitchAsync());
        Assert.Equal(CMD_NRF_ID_MODE_TYPE.CMD_NRF_ID_MODE_BOOT_BLE, device.NrfMode);
    }
}
