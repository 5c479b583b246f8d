/*
 * Holds the setting descriptors ("sidecars") for the Zond, Autostart, Ts100 and Igla settings as
 * static, lazily created properties of the partial SettingsFactory. Each property follows one
 * pattern. On first read it builds a DefaultSettingSidecar from a localized title, a
 * SettingUniqueName key, a server-code and parameter-id pair, and a details object that sets how
 * the value is typed and shown. It then caches the result in a backing field through ??=. Because
 * the properties are static, one instance per setting is shared by every SettingsFactory. Several
 * families describe the same device parameter and reuse its title, yet each has its own unique
 * name, so each is still a distinct sidecar.
 */
using Author.GlobalConf;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;
using DORNEVAN.I18N.AppBase;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public partial class SettingsFactory : ISettingsFactory
{
    /// <summary>
    /// Zond firmware STM version string, shown as plain text.
    /// </summary>
    private static ISettingSidecar ZondSoftVersionStrStmSidecar
    {
        // ??= assigns only while the backing field is null. The first read builds the sidecar, and
        // every later read returns that same instance, including its title observable. The lambda
        // hands ObserveI18n a way to read the resource rather than a fixed string.
        get => zondSoftVersionStrStmSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionStrStmTitle),
            SettingUniqueName.ZondSoftVersionStrStm,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION_STR_STM),
            StringSettingDetails.CreatePlain());

    }

    /// <summary>
    /// This differs from the Zond STM entry only in its server code, UZM_NRF52840 instead of
    /// DEVICE. The parameter id is the same, so the component addressed is chosen by the first
    /// element of the pair.
    /// </summary>
    private static ISettingSidecar ZondSoftVersionStrNrfSidecar
    {
        get => zondSoftVersionStrNrfSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionStrNrfTitle),
            SettingUniqueName.ZondSoftVersionStrNrf,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__UZM_NRF52840, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION_STR_STM),
            StringSettingDetails.CreatePlain());

    }

    /// <summary>
    /// Zond software description name, read from the device component as a plain string.
    /// </summary>
    private static ISettingSidecar ZondSwinfDescNameSidecar
    {
        get => zondSwinfDescNameSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SwinfDescNameTitle),
            SettingUniqueName.ZondSwinfDescName,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SWINF_DESC_NAME),
            StringSettingDetails.CreatePlain());

    }

    /// <summary>
    /// Zond service mode, chosen from the ServiceModeValues table as a one-byte list item.
    /// </summary>
    private static ISettingSidecar ZondServiceModeSidecar
    {
        // Besides the details object, this passes ForceMode.ReadMode as an extra argument. Only
        // the service-mode sidecars in this group pass it; the others omit it.
        get => zondServiceModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.ServiceModeTitle),
            SettingUniqueName.ZondServiceMode,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SERVICE_MODE),
            new ListItemUint8SettingDetails(ServiceModeValues),
            ForceMode.ReadMode);
    }

    /// <summary>
    /// Zond output-lock inversion, exposed as an on/off trigger built by
    /// TriggerSettingDetails.Create().
    /// </summary>
    private static ISettingSidecar ZondOutLockInvertSidecar
    {
        get => zondOutLockInvertSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.OutLockInvertTitle),
            SettingUniqueName.ZondOutLockInvert,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__OUT_LOCK_INVERT),
            TriggerSettingDetails.Create());

    }

    /// <summary>
    /// Autostart software version. SpecialCaseSettingDetails.CreateDateTime() makes the value be
    /// treated as a date-time, not as a plain number or string.
    /// </summary>
    private static ISettingSidecar AutostartSoftVersionSidecar
    {
        get => autostartSoftVersionSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionTitle),
            SettingUniqueName.AutostartSoftVersion,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION),
            SpecialCaseSettingDetails.CreateDateTime());

    }

    /// <summary>
    /// This uses the same parameter id and title as the Zond STM version but its own unique name,
    /// so the two sidecars never collide in lookups by SettingUniqueName.
    /// </summary>
    private static ISettingSidecar AutostartSoftVersionStrStmSidecar
    {
        get => autostartSoftVersionStrStmSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionStrStmTitle),
            SettingUniqueName.AutostartSoftVersionStrStm,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION_STR_STM),
            StringSettingDetails.CreatePlain());

    }

    /// <summary>
    /// Autostart NRF version string. Like the Zond NRF entry, it addresses the UZM_NRF52840 server
    /// code with the STM string parameter id.
    /// </summary>
    private static ISettingSidecar AutostartSoftVersionStrNrfSidecar
    {
        get => autostartSoftVersionStrNrfSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionStrNrfTitle),
            SettingUniqueName.AutostartSoftVersionStrNrf,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__UZM_NRF52840, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION_STR_STM),
            StringSettingDetails.CreatePlain());

    }

    /// <summary>
    /// Autostart software description name, shown as plain text.
    /// </summary>
    private static ISettingSidecar AutostartSwinfDescNameSidecar
    {
        get => autostartSwinfDescNameSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SwinfDescNameTitle),
            SettingUniqueName.AutostartSwinfDescName,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SWINF_DESC_NAME),
            StringSettingDetails.CreatePlain());

    }

    /// <summary>
    /// This mirrors the Zond service-mode sidecar, including ForceMode.ReadMode and the shared
    /// ServiceModeValues table, under the Autostart unique name.
    /// </summary>
    private static ISettingSidecar AutostartServiceModeSidecar
    {
        get => autostartServiceModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.ServiceModeTitle),
            SettingUniqueName.AutostartServiceMode,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SERVICE_MODE),
            new ListItemUint8SettingDetails(ServiceModeValues),
            ForceMode.ReadMode);
    }

    /// <summary>
    /// Indication on autostart, as a trigger setting.
    /// </summary>
    private static ISettingSidecar AutostartIndicationByAutostartSidecar
    {
        get => autostartIndicationByAutostartSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.IndicationByAutostartTitle),
            SettingUniqueName.AutostartIndicationByAutostart,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__INDICATION_BY_AUTOSTART),
            TriggerSettingDetails.Create());

    }

    /// <summary>
    /// Slave autostart control flag. The doubled "Autostart" in the name comes from the family
    /// prefix plus the setting's own name.
    /// </summary>
    private static ISettingSidecar AutostartAutostartControlSlaveSidecar
    {
        get => autostartAutostartControlSlaveSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.AutostartControlSlaveTitle),
            SettingUniqueName.AutostartAutostartControlSlave,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__AUTOSTART_CONTROL_SLAVE),
            TriggerSettingDetails.Create());

    }

    /// <summary>
    /// Autostart control through the external pin, as a trigger.
    /// </summary>
    private static ISettingSidecar AutostartAutostartControlExternalPinSidecar
    {
        get => autostartAutostartControlExternalPinSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.AutostartControlExternalPinTitle),
            SettingUniqueName.AutostartAutostartControlExternalPin,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__AUTOSTART_CONTROL_EXTERNAL_PIN),
            TriggerSettingDetails.Create());

    }

    /// <summary>
    /// Comfort flag for the autostart family, as a trigger.
    /// </summary>
    private static ISettingSidecar AutostartComfortSidecar
    {
        get => autostartComfortSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.ComfortTitle),
            SettingUniqueName.AutostartComfort,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__COMFORT),
            TriggerSettingDetails.Create());

    }

    /// <summary>
    /// Manual-gearbox flag, as a trigger.
    /// </summary>
    private static ISettingSidecar AutostartGearboxIsManualSidecar
    {
        get => autostartGearboxIsManualSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.GearboxIsManualTitle),
            SettingUniqueName.AutostartGearboxIsManual,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__GEARBOX_IS_MANUAL),
            TriggerSettingDetails.Create());

    }

    /// <summary>
    /// Trigger setting for the P_ADD device parameter.
    /// </summary>
    private static ISettingSidecar AutostartPAddSidecar
    {
        get => autostartPAddSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.PAddTitle),
            SettingUniqueName.AutostartPAdd,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__P_ADD),
            TriggerSettingDetails.Create());

    }

    /// <summary>
    /// Flag for radio default-off, as a trigger.
    /// </summary>
    private static ISettingSidecar AutostartRadioDefaultOffSidecar
    {
        get => autostartRadioDefaultOffSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.RadioDefaultOffTitle),
            SettingUniqueName.AutostartRadioDefaultOff,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__RADIO_DEFAULT_OFF),
            TriggerSettingDetails.Create());

    }

    /// <summary>
    /// Flag for the tag on autostart break, as a trigger.
    /// </summary>
    private static ISettingSidecar AutostartTagOnAutostartBreakSidecar
    {
        get => autostartTagOnAutostartBreakSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.TagOnAutostartBreakTitle),
            SettingUniqueName.AutostartTagOnAutostartBreak,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TAG_ON_AUTOSTART_BREAK),
            TriggerSettingDetails.Create());

    }

    /// <summary>
    /// Autostart method. The parameter id is AZ_METHOD_CTL_MODE, and the choices come from
    /// AzMethodCtlModes as one-byte list items. No ForceMode argument is passed here.
    /// </summary>
    private static ISettingSidecar AutostartAzMethodSidecar
    {
        get => autostartAzMethodSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.AzMethodTitle),
            SettingUniqueName.AutostartAzMethod,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__AZ_METHOD_CTL_MODE),
            new ListItemUint8SettingDetails(AzMethodCtlModes));
    }

    /// <summary>
    /// TS100 software version as a date-time special case, the same construction as the Autostart
    /// and Igla version sidecars under a distinct unique name.
    /// </summary>
    private static ISettingSidecar Ts100SoftVersionSidecar
    {
        get => ts100SoftVersionSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionTitle),
            SettingUniqueName.Ts100SoftVersion,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION),
            SpecialCaseSettingDetails.CreateDateTime());

    }
    /// <summary>
    /// TS100 STM firmware version string, plain text.
    /// </summary>
    private static ISettingSidecar Ts100SoftVersionStrStmSidecar
    {
        get => ts100SoftVersionStrStmSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionStrStmTitle),
            SettingUniqueName.Ts100SoftVersionStrStm,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION_STR_STM),
            StringSettingDetails.CreatePlain());

    }
    /// <summary>
    /// The property is spelled Sizecar, but its backing field and unique name use Volume. Callers
    /// must use the property name exactly as written. Values come from Ts100BuzzerVolumeValues as
    /// one-byte items.
    /// </summary>
    private static ISettingSidecar Ts100BuzzerVolumeSizecar
    {
        get => ts100BuzzerVolumeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.BuzzerVolumeTitle),
            SettingUniqueName.Ts100BuzzerVolume,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TS100_BUZZER_VOLUME),
            new ListItemUint8SettingDetails(Ts100BuzzerVolumeValues));

    }
    /// <summary>
    /// Buzzer trigger choice from Ts100BuzzerTriggerValues, one byte wide, with the same property
    /// spelling as the volume entry.
    /// </summary>
    private static ISettingSidecar Ts100BuzzerTriggerSizecar
    {
        get => ts100BuzzerTriggerSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.BuzzerTriggerTitle),
            SettingUniqueName.Ts100BuzzerTrigger,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TS100_BUZZER_TRIGGER),
            new ListItemUint8SettingDetails(Ts100BuzzerTriggerValues));

    }
    /// <summary>
    /// This property has no Sidecar suffix, and its unique name is Ts100TimeToSleep. It targets the
    /// TS100_SLEEP_MODE parameter with four-byte list items from Ts100TimeToSleep.
    /// </summary>
    private static ISettingSidecar Ts100TimeToSleepMode
    {
        get => ts100TimeToSleepMode ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.TimeToSleepModeTitle),
            SettingUniqueName.Ts100TimeToSleep,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TS100_SLEEP_MODE),
            new ListItemUint32SettingDetails(Ts100TimeToSleep));

    }
    /// <summary>
    /// TS100 memory feature, as a trigger.
    /// </summary>
    private static ISettingSidecar Ts100MemoryFeatureSidecar
    {
        get => ts100MemoryFeatureSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.MemoryFeatureTitle),
            SettingUniqueName.Ts100MemoryFeature,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TS100_MEMORY_FEATURE),
            TriggerSettingDetails.Create());

    }
    /// <summary>
    /// The left-hand feature maps to the TS100_SCREEN_ROTATE parameter. Its one-byte choices come
    /// from Ts100ScreenRotateValues, not from an on/off trigger.
    /// </summary>
    private static ISettingSidecar Ts100LeftHandFeatureSidecar
    {
        get => ts100LeftHandFeatureSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.LeftHandFeatureTitle),
            SettingUniqueName.Ts100LeftHandFeature,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TS100_SCREEN_ROTATE),
            new ListItemUint8SettingDetails(Ts100ScreenRotateValues));

    }
    /// <summary>
    /// TS100 pulse period.
    /// </summary>
    private static ISettingSidecar Ts100PulsePeriodSidecar
    {
        // Unlike the other list settings, this passes its numbers 100, 500 and 50 and three flags
        // inline to ListUint16SettingsDetails instead of a value table. Changing them changes the
        // set offered here only.
        get => ts100PulsePeriodSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.PulsePeriodTitle),
            SettingUniqueName.Ts100PulsePeriod,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TS100_PULSE_PERIOD),
            new ListUint16SettingsDetails(100, 500, 50, true, true, false));
    }

    /// <summary>
    /// Flashlight operating time after a push, chosen from Ts100FlashlightOperatingAfterPushValues
    /// as four-byte items.
    /// </summary>
    private static ISettingSidecar Ts100FlashlightOperatingAfterPushSidecar
    {
        get => ts100FlashlightOperatingAfterPushSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.FlashlightOperatingAfterPushTitle),
            SettingUniqueName.Ts100FlashlightOperatingAfterPush,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TS100_FLASHLIGHT_Operating_AFTER_PUSH),
            new ListItemUint32SettingDetails(Ts100FlashlightOperatingAfterPushValues));
    }

    /// <summary>
    /// The property says Operation while the unique name says Operating. The parameter id ends in
    /// TAPPINGS, and the choices come from Ts100FlashlightOperatingAfterTappingValues as four-byte
    /// items.
    /// </summary>
    private static ISettingSidecar Ts100FlashlightOperationAfterTappingSidecar
    {
        get => ts100FlashlightOperationAfterTappingSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.FlashlightOperationAfterTappingTitle),
            SettingUniqueName.Ts100FlashlightOperatingAfterTapping,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TS100_FLASHLIGHT_Operating_AFTER_TAPPINGS),
            new ListItemUint32SettingDetails(Ts100FlashlightOperatingAfterTappingValues));
    }

    /// <summary>
    /// The auto-shutdown delay maps to the TS_POWER_OFF_TIMEOUT parameter id, which has a TS prefix
    /// rather than TS100. Its four-byte choices come from Ts100AutoShutdownDelayValues.
    /// </summary>
    private static ISettingSidecar Ts100AutoShutdownDelaySidecar
    {
        get => ts100AutoShutdownDelaySidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.AutoShutdownDelayTitle),
            SettingUniqueName.Ts100AutoShutdownDelay,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__TS_POWER_OFF_TIMEOUT),
            new ListItemUint32SettingDetails(Ts100AutoShutdownDelayValues));
    }

    /// <summary>
    /// Igla software version, a date-time special case like the other families' version sidecars.
    /// </summary>
    private static ISettingSidecar IglaSoftVersionSidecar
    {
        get => iglaSoftVersionSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionTitle),
            SettingUniqueName.IglaSoftVersion,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION),
            SpecialCaseSettingDetails.CreateDateTime());

    }

    /// <summary>
    /// Igla STM firmware version string, plain text.
    /// </summary>
    private static ISettingSidecar IglaSoftVersionStrStmSidecar
    {
        get => iglaSoftVersionStrStmSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionStrStmTitle),
            SettingUniqueName.IglaSoftVersionStrStm,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION_STR_STM),
            StringSettingDetails.CreatePlain());

    }

    /// <summary>
    /// Igla NRF version string, addressed through the UZM_NRF52840 server code in the same way as
    /// the Zond and Autostart NRF entries.
    /// </summary>
    private static ISettingSidecar IglaSoftVersionStrNrfSidecar
    {
        get => iglaSoftVersionStrNrfSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SoftVersionStrNrfTitle),
            SettingUniqueName.IglaSoftVersionStrNrf,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__UZM_NRF52840, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SOFT_VERSION_STR_STM),
            StringSettingDetails.CreatePlain());

    }

    /// <summary>
    /// Igla software description name, plain text.
    /// </summary>
    private static ISettingSidecar IglaSwinfDescNameSidecar
    {
        get => iglaSwinfDescNameSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SwinfDescNameTitle),
            SettingUniqueName.IglaSwinfDescName,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SWINF_DESC_NAME),
            StringSettingDetails.CreatePlain());

    }

    /// <summary>
    /// This is the only sidecar here built with DynamicBooleanTriggerSettingDetails; the argument 1
    /// is passed as written.
    /// </summary>
    private static ISettingSidecar IglaSwinfFlagIOnSidecar
    {
        // Like every sidecar in this group, it is created once on first read and reused
        // afterwards. A change to its details therefore applies to all SettingsFactory instances
        // at once.
        get => iglaSwinfFlagIOnSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SwinfFlagIOnTitle),
            SettingUniqueName.IglaSwinfFlagIOn,
            new(SERVER_CODE_TYPE.SERVER_CODE_TYPE__DEVICE, PARAM_ID_TYPE.WB_ISE_PARAM_ID__SWINF_FLAG_I_ON),
            new DynamicBooleanTriggerSettingDetails(1));

    }
}
