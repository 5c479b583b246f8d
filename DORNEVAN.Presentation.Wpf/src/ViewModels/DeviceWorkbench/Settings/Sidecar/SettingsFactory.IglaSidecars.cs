/*
 * Builds the setting descriptors for the values read from AppBase.IglaSettings and the device
 * parameters behind them, one private static property per setting. Each descriptor pairs four
 * things: a localized title, a SettingUniqueName key, a get/set binding to one PARAM_ID_TYPE under
 * SERVER_CODE_TYPE.PARAM, and a details object that decides how the raw value is edited and shown.
 * Every property uses ??= on its backing field, so the descriptor is built on the first read and
 * the same instance is returned on every later read. Because all bindings share the PARAM server
 * code, reading and writing any of these settings follows one parameter path and differs only in
 * the parameter id.
 */
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;

using Author.GlobalConf;


namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
    public partial class SettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// Exposes PARAM_SWIN_FLAG_SERVICE_MODE_EXIT as a one-byte list choice whose entries come
        /// from Flag15MinOutValues, which no other property here uses. The title is handed over as
        /// a lambda rather than a resolved string, so the text is not fixed when the descriptor is
        /// built. ??= means the constructor runs only on the first read; later reads return the
        /// cached instance.
        /// </summary>
        private static ISettingSidecar IglaSwinFlagServiceModeExitSidecar => iglaSwinFlagServiceModeExitSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SwinFlagServiceModeExitTitle),
            SettingUniqueName.IglaSwinFlagServiceModeExit,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SWIN_FLAG_SERVICE_MODE_EXIT
            ),
            new ListItemUint8SettingDetails(Flag15MinOutValues)
            );

        /// <summary>
        /// Version number read from PARAM_IGLA_VER and shown as a text field holding an unsigned
        /// 8-bit value.
        /// </summary>
        private static ISettingSidecar IglaVersionSidecar => iglaVersionSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.VersionTitle),
            SettingUniqueName.IglaVersion,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_IGLA_VER
            ),
            StringUintSettingDetails.CreateUint8()
            );

        /// <summary>
        /// Binds PARAM_SWIN_PREAMBLE to the special-case preamble details. It is built with a true
        /// argument, and its value is not handled as a plain number or string.
        /// </summary>
        private static ISettingSidecar IglaSwinfPreambleSidecar => iglaSwinfPreambleSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SwinfPreambleTitle),
            SettingUniqueName.IglaSwinfPreamble,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SWIN_PREAMBLE
            ),
            SpecialCaseSettingDetails.CreateFirmwarePreambule(true)
            );

        /// <summary>
        /// Revision read from PARAM_SWIN_REV and edited as an 8-bit unsigned value in text form,
        /// using the same details factory as the version above.
        /// </summary>
        private static ISettingSidecar IglaSwinfRevisionSidecar => iglaSwinfRevisionSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SwinfRevisionTitle),
            SettingUniqueName.IglaSwinfRevision,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SWIN_REV
            ),
            StringUintSettingDetails.CreateUint8()
            );

        /// <summary>
        /// Memory size uses CreateUint16 rather than CreateUint8. The value therefore has a 16-bit
        /// range, 0 to 65535, instead of 0 to 255.
        /// </summary>
        private static ISettingSidecar IglaSwinfMemorySizeSidecar => iglaSwinfMemorySizeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SwinfMemorySizeTitle),
            SettingUniqueName.IglaSwinfMemorySize,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SWIN_MEMORY_SIZE
            ),
            StringUintSettingDetails.CreateUint16()
            );

        /// <summary>
        /// Flasher version uses the numeric-version special case instead of a plain integer, so its
        /// display format differs from the 8-bit version fields above.
        /// </summary>
        private static ISettingSidecar IglaFlasherVersionSidecar => iglaFlasherVersionSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.FlasherVersionTitle),
            SettingUniqueName.IglaFlasherVersion,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLASHER_VER
            ),
            SpecialCaseSettingDetails.CreateNumericVersion()
            );

        /// <summary>
        /// Same descriptor shape as the flasher version, with the same numeric-version details,
        /// bound to PARAM_NRF_VER.
        /// </summary>
        private static ISettingSidecar IglaNrfVersionSidecar => iglaNrfVersionSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.NrfVersionTitle),
            SettingUniqueName.IglaNrfVersion,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_NRF_VER
            ),
            SpecialCaseSettingDetails.CreateNumericVersion()
            );

        /// <summary>
        /// Device type comes from PARAM_DEV_ID and is shown as an 8-bit unsigned number, not as a
        /// list of named types.
        /// </summary>
        private static ISettingSidecar IglaDevTypeSidecar => iglaDevTypeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DevTypeTitle),
            SettingUniqueName.IglaDevType,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_DEV_ID
            ),
            StringUintSettingDetails.CreateUint8()
            );

        /// <summary>
        /// The flags parameter is edited as a free string rather than as separate triggers, so no
        /// per-bit structure is imposed here.
        /// </summary>
        private static ISettingSidecar IglaFlagsSidecar => iglaFlagsSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.FlagsTitle),
            SettingUniqueName.IglaFlags,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAGS
            ),
            StringSettingDetails.Create()
            );

        /// <summary>
        /// The title comes from DescIdTitle, without the Swinf prefix that its property name and
        /// unique name carry. The value is edited as a plain string.
        /// </summary>
        private static ISettingSidecar IglaSwinfDescIdSidecar => iglaSwinfDescIdSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DescIdTitle),
            SettingUniqueName.IglaSwinfDescId,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SWIN_DESC_ID
            ),
            StringSettingDetails.Create()
            );

        /// <summary>
        /// PARAM_FLAG_MIRRCTL is exposed as an on/off trigger. The trigger descriptors below follow
        /// the same pattern and differ only in their title, key and parameter id.
        /// </summary>
        private static ISettingSidecar IglaMirrCtlSidecar => iglaMirrCtlSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.MirrCtlTitle),
            SettingUniqueName.IglaMirrCtl,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_MIRRCTL
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// On/off trigger bound to PARAM_FLAG_UYUT, with ComfortTitle as its title.
        /// </summary>
        private static ISettingSidecar IglaComfortSidecar => iglaComfortSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ComfortTitle),
            SettingUniqueName.IglaComfort,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_UYUT
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_WO.
        /// </summary>
        private static ISettingSidecar IglaWOSidecar => iglaWOSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.WOTitle),
            SettingUniqueName.IglaWO,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_WO
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// On/off trigger bound to PARAM_FLAG_SPEED20 under the SpeedLock title and key.
        /// </summary>
        private static ISettingSidecar IglaSpeedLockSidecar => iglaSpeedLockSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SpeedLockTitle),
            SettingUniqueName.IglaSpeedLock,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_SPEED20
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_IGN_UNLOCK.
        /// </summary>
        private static ISettingSidecar IglaIgnUnlockSidecar => iglaIgnUnlockSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.IgnUnlockTitle),
            SettingUniqueName.IglaIgnUnlock,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_IGN_UNLOCK
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_ESB.
        /// </summary>
        private static ISettingSidecar IglaPEsbSidecar => iglaPEsbSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PEsbTitle),
            SettingUniqueName.IglaPEsb,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_ESB
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// PARAM_AHJ_MODE is a one-byte value picked from AhjModeValues rather than a trigger, so
        /// more than two states can be chosen.
        /// </summary>
        private static ISettingSidecar IglaAHJSidecar => iglaAHJSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AHJTitle),
            SettingUniqueName.IglaAHJ,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_AHJ_MODE
            ),
            new ListItemUint8SettingDetails(AhjModeValues)
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_PTADD.
        /// </summary>
        private static ISettingSidecar IglaPAddSidecar => iglaPAddSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PAddTitle),
            SettingUniqueName.IglaPAdd,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_PTADD
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// Only descriptor here that passes forceMode, set to ForceMode.ReadMode; every other
        /// property keeps the constructor default. The value is still a one-byte choice from
        /// ServiceModeValues.
        /// </summary>
        private static ISettingSidecar IglaServiceModeSidecar => iglaServiceModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeTitle),
            SettingUniqueName.IglaServiceMode,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SERVICE_MODE
            ),
            new ListItemUint8SettingDetails(ServiceModeValues),
            forceMode: ForceMode.ReadMode
            );

        /// <summary>
        /// Service mode timeout is edited as a time span. The true argument is the same as the one
        /// passed to the rest-period timeout below, so both timeouts are configured alike.
        /// </summary>
        private static ISettingSidecar IglaServiceModeAutoTimeoutSidecar => iglaServiceModeAutoTimeoutSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeAutoTimeoutTitle),
            SettingUniqueName.IglaServiceModeAutoTimeout,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SERVICE_MODE_TIMEOUT
            ),
            new TimeSpanDetails(true)
            );

        /// <summary>
        /// Rest-period timeout for service mode. It shares TimeSpanDetails(true) with the auto
        /// timeout above but is bound to its own parameter id,
        /// PARAM_SERVICE_MODE_TIMEOUT_REST_PERIOD.
        /// </summary>
        private static ISettingSidecar IglaServiceModeRestAutoTimeoutSidecar => iglaServiceModeRestAutoTimeoutSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeRestAutoTimeoutTitle),
            SettingUniqueName.IglaServiceModeRestAutoTimeout,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SERVICE_MODE_TIMEOUT_REST_PERIOD
            ),
            new TimeSpanDetails(true)
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_SLAVE_SYSTEM_ACTIVE.
        /// </summary>
        private static ISettingSidecar IglaSlaveSysActivSidecar => iglaSlaveSysActivSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SlaveSysActivTitle),
            SettingUniqueName.IglaSlaveSysActiv,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_SLAVE_SYSTEM_ACTIVE
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// The title reads AppBase.IglaSettings.AnalogSirenOn, which has no Title suffix, unlike
        /// the others. PARAM_SIREN_OUT_BATTERY_ON is picked from the AnalogSirenOnModes list.
        /// </summary>
        private static ISettingSidecar IglaAnalogSirenOnSidecar => iglaAnalogSirenOnSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AnalogSirenOn),
            SettingUniqueName.IglaAnalogSirenOn,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SIREN_OUT_BATTERY_ON
            ),
            new ListItemUint8SettingDetails(AnalogSirenOnModes)
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_IMMO_EN.
        /// </summary>
        private static ISettingSidecar IglaImmoBlockSidecar => iglaImmoBlockSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ImmoBlockTitle),
            SettingUniqueName.IglaImmoBlock,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_IMMO_EN
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_ECO.
        /// </summary>
        private static ISettingSidecar IglaEcoModSidecar => iglaEcoModSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.EcoModTitle),
            SettingUniqueName.IglaEcoMod,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_ECO
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_SIREN_INFO.
        /// </summary>
        private static ISettingSidecar IglaSirenInfoSignalSidecar => iglaSirenInfoSignalSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SirenInfoSignalTitle),
            SettingUniqueName.IglaSirenInfoSignal,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_SIREN_INFO
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_GYRO.
        /// </summary>
        private static ISettingSidecar IglaGyroOnSidecar => iglaGyroOnSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroOnTitle),
            SettingUniqueName.IglaGyroOn,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_GYRO
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// Differs from the triggers in three ways: it uses PanicButtonStateSettingDetails instead
        /// of TriggerSettingDetails, takes its title from PanicButtonTitle, and is the only
        /// descriptor here given a tag, SettingTags.AlarmButtonTag, which other code can use to
        /// find this setting.
        /// </summary>
        private static ISettingSidecar IglaAlarmBtnSidecar => iglaAlarmBtnSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonTitle),
            SettingUniqueName.IglaAlarmBtn,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_ALARM_SENDING_EN
            ),
            PanicButtonStateSettingDetails.Create(),
            tag: SettingTags.AlarmButtonTag
            );

        /// <summary>
        /// On/off trigger for PARAM_FLAG_OUT_LOCK_INVERT.
        /// </summary>
        private static ISettingSidecar IglaOutLockInvertSidecar => iglaOutLockInvertSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.OutLockInvertTitle),
            SettingUniqueName.IglaOutLockInvert,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_OUT_LOCK_INVERT
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// PARAM_AEB_LOGIC_TYPE is a one-byte choice from the IglaAebLogicType list.
        /// </summary>
        private static ISettingSidecar IglaAebLogicTypeSidecar => iglaAebLogicTypeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AebLogicTypeTitle),
            SettingUniqueName.IglaAebLogicType,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_AEB_LOGIC_TYPE
            ),
            new ListItemUint8SettingDetails(IglaAebLogicType)
            );

        /// <summary>
        /// Enables or disables speed-over warning as a trigger. The threshold itself is a separate
        /// descriptor, bound to a different parameter id.
        /// </summary>
        private static ISettingSidecar IglaSpdOverWarningSidecar => iglaSpdOverWarningSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SpdOverWarningTitle),
            SettingUniqueName.IglaSpdOverWarning,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_FLAG_SPD_OVER_WARNING
            ),
            TriggerSettingDetails.Create()
            );

        /// <summary>
        /// Speed-over warning threshold is held as a 16-bit unsigned value, 0 to 65535. It is bound
        /// to PARAM_SPD_OVER_WARNING, not the FLAG variant used by the trigger above.
        /// </summary>
        private static ISettingSidecar IglaSpdOverWarningValueSidecar => iglaSpdOverWarningValueSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SpdOverWarningValueTitle),
            SettingUniqueName.IglaSpdOverWarningValue,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SPD_OVER_WARNING
            ),
            StringUintSettingDetails.CreateUint16()
            );

        /// <summary>
        /// The unique name is SettingUniqueName.IglaSpbOverWarningHistRst, spelled with Spb where
        /// the property and title use Spd, so lookups must use that exact key. The history reset
        /// value is also a 16-bit unsigned number.
        /// </summary>
        private static ISettingSidecar IglaSpdOverWarningHistRstSidecar => iglaSpdOverWarningHistRstSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SpdOverWarningHistRstTitle),
            SettingUniqueName.IglaSpbOverWarningHistRst,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_SPD_OVER_WARNING_HIST_RST
            ),
            StringUintSettingDetails.CreateUint16()
            );

        /// <summary>
        /// PARAM_AMODE is a one-byte choice whose entries come from IglaAuthModeValues.
        /// </summary>
        private static ISettingSidecar IglaAuthModeSidecar => iglaAuthModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeTitle),
            SettingUniqueName.IglaAuthMode,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_AMODE
            ),
            new ListItemUint8SettingDetails(IglaAuthModeValues)
            );

        /// <summary>
        /// Shares its title, SettingUniqueName.IglaAuthMode key and PARAM_AMODE parameter with the
        /// auth mode descriptor above. Only the list differs, IglaSlaveAuthModeValues, so both read
        /// and write the same parameter but offer different choices. They are still two separate
        /// cached instances with their own backing fields.
        /// </summary>
        private static ISettingSidecar IglaSlaveAuthModeSidecar => iglaSlaveAuthModeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeTitle),
            SettingUniqueName.IglaAuthMode,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_AMODE
            ),
            new ListItemUint8SettingDetails(IglaSlaveAuthModeValues)
            );

        /// <summary>
        /// On/off trigger for PARAM_HANDS_FREE_ALLOW. Like every descriptor here, it is created on
        /// the first read of the property and reused afterwards.
        /// </summary>
        private static ISettingSidecar IglaHandsFreeSidecar => iglaHandsFreeSidecar ??= new DefaultSettingSidecar(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HandsFreeTitle),
            SettingUniqueName.IglaHandsFree,
            new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.PARAM,
                PARAM_ID_TYPE.PARAM_HANDS_FREE_ALLOW
            ),
            TriggerSettingDetails.Create()
            );
    }
}
