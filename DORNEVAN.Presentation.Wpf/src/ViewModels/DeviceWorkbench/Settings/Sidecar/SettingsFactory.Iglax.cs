/*
 * Defines the settings sidecars for one device family as static, lazily built properties. Each one
 * is a DefaultSettingSidecar that combines a culture-aware title, a SettingUniqueName key, a
 * parameter address (server code plus parameter ID), a details object for the value kind (list,
 * numeric range, trigger or string), a ForceMode and tags. Each getter uses ??= on its own static
 * field, so the first read builds the sidecar and every later read returns that same instance for
 * the whole process. Only the HID mode entry addresses CLIENT_IGLA4 and every other entry uses
 * CLIENT_AF. Only the self-learning entry passes ForceMode.ReadMode, and every entry passes
 * SettingTags.None.
 */
using Author;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public partial class SettingsFactory
{
    /// <summary>
    /// HID mode is the one entry here whose parameter sits under CLIENT_IGLA4 instead of CLIENT_AF,
    /// so its get and set go to a different server code from all the others. Its choices come from
    /// hidMode through the Uint8 list details. Its title key is HIDModeText rather than a key
    /// ending in Title.
    /// </summary>
    private static ISettingSidecar IglaxHIDModeSidecar =>
        iglaxHIDModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HIDModeText),
            SettingUniqueName.IglaxHIDMode,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_IGLA4, GlobalConf.PARAM_ID_TYPE.PARAM_IGLA4_HID_MODE),
            new ListItemUint8SettingDetails(hidMode),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger entries like this one get their details from TriggerSettingDetails.Create() rather
    /// than a constructor. The value read and written is PARAM_AF_CURR_INFO_SIGNAL on CLIENT_AF.
    /// </summary>
    private static ISettingSidecar IglaxSirenInfoSignalSidecar =>
        iglaxSirenInfoSignalSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SirenInfoSignalTitle),
            SettingUniqueName.IglaxSirenInfoSignal,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_CURR_INFO_SIGNAL),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger bound to PARAM_AF_GYRO_ON. As in every entry, the title is passed to ObserveI18n on
    /// the current culture as a lambda rather than as a string fetched once here.
    /// </summary>
    private static ISettingSidecar IglaxGyroOnSidecar =>
        iglaxGyroOnSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroOnTitle),
            SettingUniqueName.IglaxGyroOn,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_GYRO_ON),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Free numeric range from 0 to 255 with step 1, which gives 256 selectable values and spans
    /// the whole uint8 range. The parameter behind this roll entry is PARAM_AF_GYRO_MAX_LEN.
    /// </summary>
    private static ISettingSidecar IglaxGyroRollLevelSidecar =>
        iglaxGyroRollLevelSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroRollLevelTitle),
            SettingUniqueName.IglaxGyroRollLevel,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_GYRO_MAX_LEN),
            new ListUint8SettingsDetails(0, 255, 1),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Same 0 to 255, step 1 range as the roll level, bound to PARAM_AF_GYRO_MAX_SPEED. Each getter
    /// constructs its own details object, so changing this range affects only this entry.
    /// </summary>
    private static ISettingSidecar IglaxGyroSlopeLevelSidecar =>
        iglaxGyroSlopeLevelSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroSlopeLevelTitle),
            SettingUniqueName.IglaxGyroSlopeLevel,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_GYRO_MAX_SPEED),
            new ListUint8SettingsDetails(0, 255, 1),
            ForceMode.Unset,
             SettingTags.None);

    /// <summary>
    /// First shock level, range 0 to 255 with step 1, stored under PARAM_AF_GYRO_MAX_QYRO1. The
    /// second shock level uses the QYRO2 ID, so each ID must stay paired with its own unique name.
    /// </summary>
    private static ISettingSidecar IglaxGyroShock1LevelSidecar =>
        iglaxGyroShock1LevelSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroShock1LevelTitle),
            SettingUniqueName.IglaxGyroShock1Level,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_GYRO_MAX_QYRO1),
            new ListUint8SettingsDetails(0, 255, 1),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Mirrors the first shock entry, with PARAM_AF_GYRO_MAX_QYRO2 and
    /// SettingUniqueName.IglaxGyroShock2Level.
    /// </summary>
    private static ISettingSidecar IglaxGyroShock2LevelSidecar =>
        iglaxGyroShock2LevelSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroShock2LevelTitle),
            SettingUniqueName.IglaxGyroShock2Level,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_GYRO_MAX_QYRO2),
            new ListUint8SettingsDetails(0, 255, 1),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// The parameter read and written for this autostart entry is PARAM_AF_IS_SLAVE, so editing
    /// this sidecar changes that ID.
    /// </summary>
    private static ISettingSidecar IglaxAutostartSupportedSidecar =>
        iglaxAutostartSupportedSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartSupportedTitle),
            SettingUniqueName.IglaxAutostartSupported,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_IS_SLAVE),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// This is the only entry with ForceMode.ReadMode and the only one using
    /// DynamicBooleanTriggerSettingDetails, constructed with 1. Every other entry here uses
    /// ForceMode.Unset. It is bound to PARAM_AF_IS_SELF_LEARNING.
    /// </summary>
    private static ISettingSidecar IglaxAutostartSelfLearningSidecar =>
        iglaxAutostartSelfLearningSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartSelfLearningTitle),
            SettingUniqueName.IglaxAutostartSelfLearning,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_IS_SELF_LEARNING),
            new DynamicBooleanTriggerSettingDetails(1),
            ForceMode.ReadMode,
            SettingTags.None);

    /// <summary>
    /// Choices come from AutostartUMinValues through the Uint16 list details, unlike the Uint8
    /// lists used for the mode entries. It is bound to PARAM_AF_LEARN_UMIN. The Uint16 variant
    /// appears three times here: this entry, the service auto-timeout and the track timeout.
    /// </summary>
    private static ISettingSidecar IglaxAutostartUMinSidecar =>
        iglaxAutostartUMinSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartUMinTitle),
            SettingUniqueName.IglaxAutostartUMin,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_LEARN_UMIN),
            new ListItemUint16SettingDetails(AutostartUMinValues),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Uint32 list details over AutostartTimeValues for PARAM_AF_LEARN_TIME. It is one of three
    /// Uint32 lists in this set, alongside BeaconTOutValues and SlaveTimeoutForTagValues.
    /// </summary>
    private static ISettingSidecar IglaxAutostartTimeSidecar =>
        iglaxAutostartTimeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartTimeTitle),
            SettingUniqueName.IglaxAutostartTime,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_LEARN_TIME),
            new ListItemUint32SettingDetails(AutostartTimeValues),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger bound to PARAM_AF_LEARN_MIND, one of several entries that use PARAM_AF_LEARN_
    /// parameter IDs.
    /// </summary>
    private static ISettingSidecar IglaxIndicationByAutostartSidecar =>
        iglaxIndicationByAutostartSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.IndicationByAutostartTitle),
            SettingUniqueName.IglaxIndicationByAutostart,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_LEARN_MIND),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger bound to PARAM_AF_LEARN_CTOUT. It follows the same shape as the other plain
    /// triggers, differing only in title, key and parameter ID.
    /// </summary>
    private static ISettingSidecar IglaxAutostartControlSlaveSidecar =>
        iglaxAutostartControlSlaveSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartControlSlaveTitle),
            SettingUniqueName.IglaxAutostartControlSlave,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_LEARN_CTOUT),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger bound to PARAM_AF_LEARN_EXT_PIN.
    /// </summary>
    private static ISettingSidecar IglaxAutostartControlExternalPinSidecar =>
        iglaxAutostartControlExternalPinSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartControlExternalPinTitle),
            SettingUniqueName.IglaxAutostartControlExternalPin,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_LEARN_EXT_PIN),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Choices from AutostartCtlModes through the Uint8 list details, written to
    /// PARAM_AF_LEARN_CTMODE.
    /// </summary>
    private static ISettingSidecar IglaxAutostartCtlModeSidecar =>
        iglaxAutostartCtlModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartCtlModeTitle),
            SettingUniqueName.IglaxAutostartCtlMode,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_LEARN_CTMODE),
            new ListItemUint8SettingDetails(AutostartCtlModes),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Despite the gearbox wording of the key and title, the parameter read and written is
    /// PARAM_AF_ACCEL. The setting is a plain trigger.
    /// </summary>
    private static ISettingSidecar IglaxGearboxIsManualSidecar =>
        iglaxGearboxIsManualSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GearboxIsManualTitle),
            SettingUniqueName.IglaxGearboxIsManual,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_ACCEL),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Choices from IglaxAutostartNeutralUserEndModes through the Uint8 list details, bound to
    /// PARAM_AF_NEUTRAL_USER_END.
    /// </summary>
    private static ISettingSidecar IglaxAutostartNeutralUserEndSidecar =>
        iglaxAutostartNeutralUserEndSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartNeutralUserEndTitle),
            SettingUniqueName.IglaxAutostartNeutralUserEnd,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_NEUTRAL_USER_END),
            new ListItemUint8SettingDetails(IglaxAutostartNeutralUserEndModes),
            ForceMode.Unset,
            SettingTags.None);
    /// <summary>
    /// The door-lock mode is stored under PARAM_AF_LIGHT_ALARM_MODE, with choices from
    /// DoorLockModeValues as Uint8 list items.
    /// </summary>
    private static ISettingSidecar IglaxDoorLockModeSidecar =>
        iglaxDoorLockModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DoorLockModeTitle),
            SettingUniqueName.IglaxDoorLockMode,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_LIGHT_ALARM_MODE),
            new ListItemUint8SettingDetails(DoorLockModeValues),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger whose parameter is PARAM_AF_ISSIREN_DEF_ON, so toggling this door-lock arm and
    /// disarm control writes that ID.
    /// </summary>
    private static ISettingSidecar IglaxDoorLockArmDisarmCtlSidecar =>
        iglaxDoorLockArmDisarmCtlSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DoorLockArmDisarmCtlTitle),
            SettingUniqueName.IglaxDoorLockArmDisarmCtl,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_ISSIREN_DEF_ON),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// The title comes from ServiceModeExitTimeTitle, while the key is IglaxServiceModeAutoTimeout.
    /// Its values are Uint16 list items from IglaxServiceAutoExitModes, written to
    /// PARAM_AF_SERVICE_AUTO_OUT.
    /// </summary>
    private static ISettingSidecar IglaxServiceModeAutoTimeoutSidecar =>
        iglaxServiceModeAutoTimeoutSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeExitTimeTitle),
            SettingUniqueName.IglaxServiceModeAutoTimeout,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_SERVICE_AUTO_OUT),
            new ListItemUint16SettingDetails(IglaxServiceAutoExitModes),
            ForceMode.Unset,
            SettingTags.None);
    /// <summary>
    /// Trigger bound to PARAM_AF_SLAVE_SYS_ACTIV.
    /// </summary>
    private static ISettingSidecar IglaxSlaveSysActivSidecar =>
        iglaxSlaveSysActivSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SlaveSysActivTitle),
            SettingUniqueName.IglaxSlaveSysActiv,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_SLAVE_SYS_ACTIV),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);
    /// <summary>
    /// Uint16 list details over TrackTOutValues for PARAM_AF_TRACK_TOUT.
    /// </summary>
    private static ISettingSidecar IglaxTrackTOutSidecar =>
        iglaxTrackTOutSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.TrackTOutTitle),
            SettingUniqueName.IglaxTrackTOut,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_TRACK_TOUT),
            new ListItemUint16SettingDetails(TrackTOutValues),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Uint32 list details over BeaconTOutValues for PARAM_AF_BEACON_TOUT.
    /// </summary>
    private static ISettingSidecar IglaxBeaconTOutSidecar =>
        iglaxBeaconTOutSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BeaconTOutTitle),
            SettingUniqueName.IglaxBeaconTOut,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_BEACON_TOUT),
            new ListItemUint32SettingDetails(BeaconTOutValues),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// The title key GyroAlarmHandle has no Title suffix, as with the next three entries. This is a
    /// trigger bound to PARAM_AF_GYRO_ALARM_HANDLE.
    /// </summary>
    private static ISettingSidecar IglaxGyroAlarmHandleSidecar =>
        iglaxGyroAlarmHandleSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroAlarmHandle),
            SettingUniqueName.IglaxGyroAlarmHandle,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_GYRO_ALARM_HANDLE),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger bound to PARAM_AF_SLAVE_OFFTAG_CATCH_AUTO_EN. The following entry uses the related
    /// PARAM_AF_SLAVE_OFFTAG_CATCH_TOUT.
    /// </summary>
    private static ISettingSidecar IglaxSlaveOffTagDetectSidecar =>
        iglaxSlaveOffTagDetectSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SlaveOffTagDetect),
            SettingUniqueName.IglaxSlaveOffTagDetect,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_SLAVE_OFFTAG_CATCH_AUTO_EN),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Uint32 list details over SlaveTimeoutForTagValues, written to
    /// PARAM_AF_SLAVE_OFFTAG_CATCH_TOUT.
    /// </summary>
    private static ISettingSidecar IglaxSlaveTagDetectionTOutSidecar =>
        iglaxSlaveTagDetectionTOutSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SlaveTagDetectionTOut),
            SettingUniqueName.IglaxSlaveTagDetectionTOut,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_SLAVE_OFFTAG_CATCH_TOUT),
            new ListItemUint32SettingDetails(SlaveTimeoutForTagValues),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger bound to PARAM_AF_EBS_AFTER_EB_OPT.
    /// </summary>
    private static ISettingSidecar IglaxEbsAfterEbOptSidecar =>
        iglaxEbsAfterEbOptSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.EbsAfterEbOpt),
            SettingUniqueName.IglaxEbsAfterEbOpt,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_EBS_AFTER_EB_OPT),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// The key says mode, but the parameter is PARAM_AF_AVB_METHOD. Its choices come from
    /// AvbMethodModes through the Uint8 list details.
    /// </summary>
    private static ISettingSidecar IglaxAvbModeSidecar =>
        iglaxAvbModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AvbModeTitle),
            SettingUniqueName.IglaxAvbMode,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_AVB_METHOD),
            new ListItemUint8SettingDetails(AvbMethodModes),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Uint8 list over HbCtlModes for PARAM_AF_HB_CTLMODE. It is separate from IglaxHbCtl at the
    /// end of the class, which is a trigger on a different ID.
    /// </summary>
    private static ISettingSidecar IglaxHbCtlModeSidecar =>
        iglaxHbCtlModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HbCtlModeTitle),
            SettingUniqueName.IglaxHbCtlMode,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_HB_CTLMODE),
            new ListItemUint8SettingDetails(HbCtlModes),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger bound to PARAM_AF_APN_AUTO. Nothing in these definitions links it to the three APN
    /// string entries that follow; each of those has its own parameter.
    /// </summary>
    private static ISettingSidecar IglaxAPNAutoSidecar =>
        iglaxAPNAutoSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.APNAutoTitle),
            SettingUniqueName.IglaxAPNAuto,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_APN_AUTO),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// The three APN string entries (name, login and password) each call
    /// StringSettingDetails.CreateZeroTerminate() themselves, so each sidecar gets its own details
    /// instance. This one is bound to PARAM_AF_APN_NAME.
    /// </summary>
    private static ISettingSidecar IglaxAPNNameSidecar =>
        iglaxAPNNameSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.APNNameTitle),
            SettingUniqueName.IglaxAPNName,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_APN_NAME),
            StringSettingDetails.CreateZeroTerminate(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Same zero-terminated string setup, bound to PARAM_AF_APN_LOGIN.
    /// </summary>
    private static ISettingSidecar IglaxAPNLoginSidecar =>
        iglaxAPNLoginSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.APNLoginTitle),
            SettingUniqueName.IglaxAPNLogin,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_APN_LOGIN),
            StringSettingDetails.CreateZeroTerminate(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Same zero-terminated string setup for PARAM_AF_APN_PASS. It uses SettingTags.None and
    /// ForceMode.Unset, exactly like the other two strings.
    /// </summary>
    private static ISettingSidecar IglaxAPNPassSidecar =>
        iglaxAPNPassSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.APNPassTitle),
            SettingUniqueName.IglaxAPNPass,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_APN_PASS),
            StringSettingDetails.CreateZeroTerminate(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger bound to PARAM_AF_AHJ_PER_TAG.
    /// </summary>
    private static ISettingSidecar IglaxAHJPerTagSidecar =>
        iglaxAHJPerTagSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AHJPerTagTitle),
            SettingUniqueName.IglaxAHJPerTag,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_AHJ_PER_TAG),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);

    /// <summary>
    /// Trigger whose parameter is PARAM_AF_HB_LIB_ENABLE, distinct from the PARAM_AF_HB_CTLMODE
    /// list entry above even though both keys start with IglaxHbCtl.
    /// </summary>
    private static ISettingSidecar IglaxHbCtlSidecar =>
        iglaxHbCtlSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HbCtlTitle),
            SettingUniqueName.IglaxHbCtl,
            new DefaultGetSetParamDeviceInteroperability(GlobalConf.SERVER_CODE_TYPE.CLIENT_AF, GlobalConf.PARAM_ID_TYPE.PARAM_AF_HB_LIB_ENABLE),
            TriggerSettingDetails.Create(),
            ForceMode.Unset,
            SettingTags.None);
}
