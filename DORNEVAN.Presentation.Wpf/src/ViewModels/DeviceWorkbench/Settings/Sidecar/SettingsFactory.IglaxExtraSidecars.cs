/*
 * Defines the IGLA-X device settings as lazily built static properties. Each one ties a localized
 * title, a unique setting name, a device parameter get/set path and a details object that shapes
 * the edited value. On first read a property builds a DefaultSettingSidecar and stores it in its
 * backing field, so later reads return that same instance. Every sidecar here talks to
 * SERVER_CODE_TYPE.IGLA, starts with ForceMode.Unset and uses SettingTags.None. They differ in
 * parameter id, value editor and, for the descriptor configuration, a wrapped get/set path.
 */
using Author.GlobalConf;

using DORNEVAN.Driver.ComPort;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;
using DORNEVAN.I18N;
using DORNEVAN.I18N.AppBase;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public partial class SettingsFactory : ISettingsFactory
{

    #region Sidecars
    #region IGLA-X
    /// <summary>
    /// Keyless-blocking authentication mode, stored in PARAM_ID_AUTH_MODE as one byte picked from
    /// IglaxKlbAuthModes. The title is passed as a lambda to ObserveI18n, so the text is read
    /// through the current culture rather than captured once as a fixed string.
    /// </summary>
    private static ISettingSidecar IglaxAuthSidecar =>
        iglaxAuthSidecar ?? (iglaxAuthSidecar =
            new DefaultSettingSidecar(
                title: CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.IglaXKlbKeylessBlockingTitle),
                uniqueName: SettingUniqueName.IglaxKlbAuth,
                getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.IGLA, PARAM_ID_TYPE.PARAM_ID_AUTH_MODE),
                settingDetails: new ListItemUint8SettingDetails(IglaxKlbAuthModes),
                forceMode: ForceMode.Unset,
                tag: SettingTags.None
            ));

    /// <summary>
    /// Source selection for the HL mode parameter, stored as one byte chosen from the
    /// IglaxHlSourceModes list.
    /// </summary>
    private static ISettingSidecar IglaxHlSourceSidecar =>
        iglaxHlSourceSidecar ?? (iglaxHlSourceSidecar =
            new DefaultSettingSidecar(
                title: CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.HlSourceTitle),
                uniqueName: SettingUniqueName.IglaxHlSource,
                getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.IGLA, PARAM_ID_TYPE.PARAM_ID_HL_MODE),
                settingDetails: new ListItemUint8SettingDetails(IglaxHlSourceModes),
                forceMode: ForceMode.Unset,
                tag: SettingTags.None
            ));

    /// <summary>
    /// Unlike the plain sidecars, the IGLA get/set object for PARAM_ID_DESCR_CONFIG_NUM is wrapped
    /// in RestartDeviceOnParamSetDeviceInteroperability rather than used directly. Editing still
    /// goes through a one-byte list, IglaxDescrConfigModes.
    /// </summary>
    private static ISettingSidecar IglaxDescrConfigNumSidecar =>
        iglaxDescrConfigNumSidecar ?? (iglaxDescrConfigNumSidecar =
            new DefaultSettingSidecar(
                title: CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.DescrConfigNumTitle),
                uniqueName: SettingUniqueName.IglaxDescrConfigNum,
                getSetParamDeviceInteroperability: new RestartDeviceOnParamSetDeviceInteroperability(
                    new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.IGLA, PARAM_ID_TYPE.PARAM_ID_DESCR_CONFIG_NUM)),
                settingDetails: new ListItemUint8SettingDetails(IglaxDescrConfigModes),
                forceMode: ForceMode.Unset,
                tag: SettingTags.None
            ));

    /// <summary>
    /// Same title, unique name, parameter id and restart wrapper as IglaxDescrConfigNumSidecar. The
    /// value is edited through IglaxConfigurationSetting instead of the IglaxDescrConfigModes list.
    /// Both carry SettingUniqueName.IglaxDescrConfigNum, so the name alone does not tell them
    /// apart, and each keeps its own cached instance.
    /// </summary>
    private static ISettingSidecar IglaxDescrConfigNumSidecarV2 =>
        iglaxDescrConfigNumSidecarV2 ?? (iglaxDescrConfigNumSidecarV2 =
            new DefaultSettingSidecar(
                title: CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.DescrConfigNumTitle),
                uniqueName: SettingUniqueName.IglaxDescrConfigNum,
                getSetParamDeviceInteroperability: new RestartDeviceOnParamSetDeviceInteroperability(
                    new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.IGLA, PARAM_ID_TYPE.PARAM_ID_DESCR_CONFIG_NUM)),
                settingDetails: new IglaxConfigurationSetting(),
                forceMode: ForceMode.Unset,
                tag: SettingTags.None
            ));

    /// <summary>
    /// Signaling time uses ListItemUint16SettingDetails, the only 16-bit list here, so its choices
    /// in IglaxSirenBeepTimeout are written as two-byte values.
    /// </summary>
    private static ISettingSidecar IglaxSirenBeepTimeoutSidecar =>
        iglaxSirenBeepTimeoutSidecar ?? (iglaxSirenBeepTimeoutSidecar =
            new DefaultSettingSidecar(
                title: CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.SirenBeepTimeoutTitle),
                uniqueName: SettingUniqueName.IglaxSirenBeepTimeout,
                getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.IGLA, PARAM_ID_TYPE.PARAM_ID_TIME_SIGNALING),
                settingDetails: new ListItemUint16SettingDetails(IglaxSirenBeepTimeout),
                forceMode: ForceMode.Unset,
                tag: SettingTags.None
            ));

    /// <summary>
    /// Eco mode takes its details from the TriggerSettingDetails.Create() factory rather than a
    /// list of modes.
    /// </summary>
    private static ISettingSidecar IglaxEcoModSidecar =>
        iglaxEcoModSidecar ?? (iglaxEcoModSidecar =
            new DefaultSettingSidecar(
                title: CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.EcoModTitle),
                uniqueName: SettingUniqueName.IglaxEcoMod,
                getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.IGLA, PARAM_ID_TYPE.PARAM_ID_MODE_ECO),
                settingDetails: TriggerSettingDetails.Create(),
                forceMode: ForceMode.Unset,
                tag: SettingTags.None
            ));

    /// <summary>
    /// Stop mode for PARAM_ID_STOP_MODE, stored as one byte from IglaxAzStopModes.
    /// </summary>
    private static ISettingSidecar IglaxAzStopModeSidecar =>
        iglaxAzStopModeSidecar ?? (iglaxAzStopModeSidecar =
            new DefaultSettingSidecar(
                title: CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.AzStopModeTitle),
                uniqueName: SettingUniqueName.IglaxAzStopMode,
                getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.IGLA, PARAM_ID_TYPE.PARAM_ID_STOP_MODE),
                settingDetails: new ListItemUint8SettingDetails(IglaxAzStopModes),
                forceMode: ForceMode.Unset,
                tag: SettingTags.None
            ));

    /// <summary>
    /// Engine type for PARAM_ID_ENGINE_TYPE, stored as one byte from IglaxAzEngineTypes.
    /// </summary>
    private static ISettingSidecar IglaxAzEngineTypeSidecar =>
        iglaxAzEngineTypeSidecar ?? (iglaxAzEngineTypeSidecar =
            new DefaultSettingSidecar(
                title: CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.AzEngineTypeTitle),
                uniqueName: SettingUniqueName.IglaxAzEngineType,
                getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.IGLA, PARAM_ID_TYPE.PARAM_ID_ENGINE_TYPE),
                settingDetails: new ListItemUint8SettingDetails(IglaxAzEngineTypes),
                forceMode: ForceMode.Unset,
                tag: SettingTags.None
            ));

    /// <summary>
    /// The service-mode rest timeout is edited as a time span with minutes enabled rather than
    /// picked from a list. It registers under SettingUniqueName.IglaServiceModeRestAutoTimeout as
    /// written.
    /// </summary>
    private static ISettingSidecar IglaxServiceModeRestAutoTimeoutSidecar =>
        iglaxServiceModeRestAutoTimeoutSidecar ?? (iglaxServiceModeRestAutoTimeoutSidecar =
            new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => IglaSettings.ServiceModeRestAutoTimeoutTitle),
            uniqueName: SettingUniqueName.IglaServiceModeRestAutoTimeout,
            getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.IGLA, PARAM_ID_TYPE.PARAM_ID_TIME_SERVICE_MODE_REST),
            settingDetails: new TimeSpanDetails(hasMinutes: true),
            forceMode: ForceMode.Unset,
            tag: SettingTags.None
            ));
    #endregion


    #endregion //Sidecars
}
