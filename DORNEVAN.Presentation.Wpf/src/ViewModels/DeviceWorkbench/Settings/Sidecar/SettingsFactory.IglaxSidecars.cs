/*
 * Builds the static setting descriptors for one family of device parameters. Each descriptor pairs
 * a localized title, a SettingUniqueName and a model that reads or writes one parameter, chosen by
 * a server code and a parameter id. It also carries a details object that decides how the value is
 * typed and edited. Every property is expression-bodied and fills its backing field with ??= on
 * first access, so later reads return that same instance, shared by all SettingsFactory instances.
 * Four descriptors read separate four-byte slices of two shared parameters through a byte-selector
 * wrapper; the rest map one parameter each.
 */
using DORNEVAN.I18N;
using Author.GlobalConf;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
    public partial class SettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// Created on the first get and stored in its backing field; later gets skip construction
        /// because ??= only assigns when the field is null. The title passes a lambda over the
        /// resource property, so ObserveI18n reads the string itself instead of getting one
        /// evaluated here. The details take the values 5u, 1000u and 1u and three booleans by
        /// position, and ListUint32SettingsDetails gives them their meaning.
        /// </summary>
        private static ISettingSidecar IglaSirenBeepTimeoutSidecar => iglaSirenBeepTimeoutSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SirenBeepTimeoutTitle),
            uniqueName: SettingUniqueName.IglaSirenBeepTimeout,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SIREN_BEEP_TIMEOUT
                ),
            details: new ListUint32SettingsDetails(5u, 1000u, 1u, false, false, true),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Same lazy pattern as the siren timeout above. TriggerSettingDetails.Create() supplies
        /// the details in place of a numeric range, and the model targets
        /// PARAM_ID_IGLA_SLAVE_OFF_TAG_DETECT on the IGLA server code.
        /// </summary>
        private static ISettingSidecar IglaSlaveOffTagDetectSidecar => iglaSlaveOffTagDetectSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SlaveOffTagDetect),
            uniqueName: SettingUniqueName.IglaSlaveOffTagDetect,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SLAVE_OFF_TAG_DETECT
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// The allowed values are not a numeric range but the fixed list SlaveTimeoutForTagValues,
        /// a member of SettingsFactory. ListItemUint32SettingDetails handles them as 32-bit
        /// unsigned items, so that list and this details type must agree on width.
        /// </summary>
        private static ISettingSidecar IglaSlaveTagDetectionTOutSidecar => iglaSlaveTagDetectionTOutSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SlaveTagDetectionTOut),
            uniqueName: SettingUniqueName.IglaSlaveTagDetectionTOut,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SLAVE_TAG_DETECTION_TOUT
                ),
            details: new ListItemUint32SettingDetails(SlaveTimeoutForTagValues),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// The uniqueName and parameter id spell EBS, but the property and backing field spell Esb.
        /// A search for one spelling will therefore miss the other when tracing this setting.
        /// </summary>
        private static ISettingSidecar IglaEsbAfterEbOptSidecar => iglaEsbAfterEbOptSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.EbsAfterEbOpt),
            uniqueName: SettingUniqueName.IglaEbsAfterEbOpt,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_EBS_AFTER_EB_OPT
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Uses trigger details and the IGLA server code like the other trigger settings here. Its
        /// only distinct inputs are the DiagBlockTitle resource, the IglaDiagBlock unique name and
        /// PARAM_ID_IGLA_DIAG_BLOCK.
        /// </summary>
        private static ISettingSidecar IglaDiagBlockSidecar => iglaDiagBlockSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DiagBlockTitle),
            uniqueName: SettingUniqueName.IglaDiagBlock,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_DIAG_BLOCK
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        #region Before Virtual management

        /// <summary>
        /// First descriptor of the "Before Virtual management" region, which runs to
        /// IglaxDescIdSidecar. Here the serial number is read as a string built by
        /// StringSettingDetails.CreatePlain().
        /// </summary>
        private static ISettingSidecar IglaxSerialNumberSidecar => iglaxSerialNumberSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SerialNumberTitle),
            uniqueName: SettingUniqueName.IglaxSerialNumber,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SERIAL_NUMBER
                ),
            details: StringSettingDetails.CreatePlain(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// The soft version uses SpecialCaseSettingDetails.CreateDateTime() rather than a string or
        /// numeric-version decoder. It therefore shares its value format with the microboot and
        /// boot revision descriptors further down.
        /// </summary>
        private static ISettingSidecar IglaxSoftVersionSidecar => iglaxSoftVersionSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SoftVersionTitle),
            uniqueName: SettingUniqueName.IglaxSoftVersion,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SOFT_VERSION
                ),
            details: SpecialCaseSettingDetails.CreateDateTime(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Reads PARAM_ID_IGLA_SOFT_VERSION_STR_STM from the IGLA server code as a plain string.
        /// The next descriptor sends the same parameter id to a different server.
        /// </summary>
        private static ISettingSidecar IglaxSoftVersionStrStmSidecar => iglaxSoftVersionStrStmSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SoftVersionStrStmTitle),
            uniqueName: SettingUniqueName.IglaxSoftVersionStrStm,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SOFT_VERSION_STR_STM
                ),
            details: StringSettingDetails.CreatePlain(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Uses the same PARAM_ID_IGLA_SOFT_VERSION_STR_STM as the previous descriptor. Only
        /// SERVER_CODE_NRF in place of SERVER_CODE_IGLA separates the two requests, so the server
        /// code alone decides which one answers.
        /// </summary>
        private static ISettingSidecar IglaxSoftVersionStrNrfSidecar => iglaxSoftVersionStrNrfSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SoftVersionStrNrfTitle),
            uniqueName: SettingUniqueName.IglaxSoftVersionStrNrf,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_NRF,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SOFT_VERSION_STR_STM
                ),
            details: StringSettingDetails.CreatePlain(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A plain-string descriptor, like the serial number. Its model targets
        /// PARAM_ID_IGLA_BARCODE, and it is titled from BarcodeTitle.
        /// </summary>
        private static ISettingSidecar IglaxBarcodeSidecar => iglaxBarcodeSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BarcodeTitle),
            uniqueName: SettingUniqueName.IglaxBarcode,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_BARCODE
                ),
            details: StringSettingDetails.CreatePlain(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A plain-string descriptor for PARAM_ID_IGLA_SWINF_DESC_NAME, built the same way as the
        /// barcode and serial number descriptors.
        /// </summary>
        private static ISettingSidecar IglaxSwinfDescNameSidecar => iglaxSwinfDescNameSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SwinfDescNameTitle),
            uniqueName: SettingUniqueName.IglaxSwinfDescName,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SWINF_DESC_NAME
                ),
            details: StringSettingDetails.CreatePlain(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Titled as a hardware revision, but its model reads PARAM_ID_IGLA_DEV_MODEL.
        /// StringUintSettingDetails.CreateUint8() treats the value as an 8-bit unsigned number, so
        /// changing that parameter changes what this setting shows.
        /// </summary>
        private static ISettingSidecar IglaxHwRevisionSidecar => iglaxHwRevisionSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HwRevisionTitle),
            uniqueName: SettingUniqueName.IglaxHwRevision,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_DEV_MODEL
                ),
            details: StringUintSettingDetails.CreateUint8(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Reads PARAM_ID_IGLA_DEV_PRODUCTION_TIMESTAMP with CreateTimestamp(). That is a different
        /// decoder from the CreateDateTime() used by the soft version and revision descriptors, so
        /// the two formats are not interchangeable here.
        /// </summary>
        private static ISettingSidecar IglaxProductionDateSidecar => iglaxProductionDateSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ProductionDateTitle),
            uniqueName: SettingUniqueName.IglaxProductionDate,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_DEV_PRODUCTION_TIMESTAMP
                ),
            details: SpecialCaseSettingDetails.CreateTimestamp(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Decoded by SpecialCaseSettingDetails.CreateNumericVersion(), as is the NRF version that
        /// follows. The boot and microboot versions instead use CreateNumericVersionBoot().
        /// </summary>
        private static ISettingSidecar IglaxFlasherVersionSidecar => iglaxFlasherVersionSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.FlasherVersionTitle),
            uniqueName: SettingUniqueName.IglaxFlasherVersion,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_FLASHER_VERSION
                ),
            details: SpecialCaseSettingDetails.CreateNumericVersion(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Reads PARAM_ID_IGLA_NRF_VERSION through the IGLA server code, not SERVER_CODE_NRF. It is
        /// decoded with the same numeric-version details as the flasher version.
        /// </summary>
        private static ISettingSidecar IglaxNrfVersionSidecar => iglaxNrfVersionSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.NrfVersionTitle),
            uniqueName: SettingUniqueName.IglaxNrfVersion,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_NRF_VERSION
                ),
            details: SpecialCaseSettingDetails.CreateNumericVersion(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Shares CreateUint8() details with the hardware revision descriptor. It targets
        /// PARAM_ID_IGLA_DEV_TYPE.
        /// </summary>
        private static ISettingSidecar IglaxDevTypeSidecar => iglaxDevTypeSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DevTypeTitle),
            uniqueName: SettingUniqueName.IglaxDevType,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_DEV_TYPE
                ),
            details: StringUintSettingDetails.CreateUint8(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// The only string descriptor in this region built with StringSettingDetails.Create()
        /// instead of CreatePlain(). It is the last descriptor before the region closes.
        /// </summary>
        private static ISettingSidecar IglaxDescIdSidecar => iglaxDescIdSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DescIdTitle),
            uniqueName: SettingUniqueName.IglaxDescId,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_DESC_ID
                ),
            details: StringSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        #endregion

        /// <summary>
        /// The model wraps a DefaultGetSetParamDeviceInteroperability for PARAM_ID_IGLA_VERSIONS in
        /// GetSetParamByteSelectorDeviceInteroperability. Only a slice of that parameter reaches
        /// the details: startIndex 0 with byteLength 4 selects bytes 0 to 3, which are decoded by
        /// CreateNumericVersionBoot().
        /// </summary>
        private static ISettingSidecar IglaxMicrobootVersionSidecar => iglaxMicrobootVersionSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.MicrobootVersionTitle),
            uniqueName: SettingUniqueName.IglaxMicrobootVersion,
            model: new GetSetParamByteSelectorDeviceInteroperability(
                    startIndex: 0,
                    byteLength: 4,
                    getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(
                        SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                        PARAM_ID_TYPE.PARAM_ID_IGLA_VERSIONS
                        )
                    ),
            details: SpecialCaseSettingDetails.CreateNumericVersionBoot(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Reads the same PARAM_ID_IGLA_VERSIONS through its own inner model instance. Here
        /// startIndex 4 with byteLength 4 selects bytes 4 to 7, the slice right after the microboot
        /// version, decoded as a date-time. The two slices do not overlap, so shifting one offset
        /// means checking the other.
        /// </summary>
        private static ISettingSidecar IglaxMicrobootRevisionSidecar => iglaxMicrobootRevisionSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.MicrobootRevisionTitle),
            uniqueName: SettingUniqueName.IglaxMicrobootRevision,
            model: new GetSetParamByteSelectorDeviceInteroperability(
                    startIndex: 4,
                    byteLength: 4,
                    getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(
                        SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                        PARAM_ID_TYPE.PARAM_ID_IGLA_VERSIONS
                        )
                    ),
            details: SpecialCaseSettingDetails.CreateDateTime(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Same slicing as the microboot version, bytes 0 to 3 with CreateNumericVersionBoot(). The
        /// source is PARAM_ID_IGLA_BOOT_VERSIONS instead, so boot and microboot values come from
        /// two separate parameters.
        /// </summary>
        private static ISettingSidecar IglaxBootVersionSidecar => iglaxBootVersionSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BootVersionTitle),
            uniqueName: SettingUniqueName.IglaxBootVersion,
            model: new GetSetParamByteSelectorDeviceInteroperability(
                    startIndex: 0,
                    byteLength: 4,
                    getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(
                        SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                        PARAM_ID_TYPE.PARAM_ID_IGLA_BOOT_VERSIONS
                        )
                    ),
            details: SpecialCaseSettingDetails.CreateNumericVersionBoot(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Takes bytes 4 to 7 of PARAM_ID_IGLA_BOOT_VERSIONS and decodes them with
        /// CreateDateTime(). It is the counterpart of the boot version slice at bytes 0 to 3.
        /// </summary>
        private static ISettingSidecar IglaxBootRevisionSidecar => iglaxBootRevisionSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BootRevisionTitle),
            uniqueName: SettingUniqueName.IglaxBootRevision,
            model: new GetSetParamByteSelectorDeviceInteroperability(
                    startIndex: 4,
                    byteLength: 4,
                    getSetParamDeviceInteroperability: new DefaultGetSetParamDeviceInteroperability(
                        SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                        PARAM_ID_TYPE.PARAM_ID_IGLA_BOOT_VERSIONS
                        )
                    ),
            details: SpecialCaseSettingDetails.CreateDateTime(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// The property and backing field lack the Sidecar suffix the others carry, but
        /// construction and caching work the same way. It reads PARAM_ID_IGLA_GSM_HW_MODEL as a
        /// plain string.
        /// </summary>
        private static ISettingSidecar IglaxGsmHwModel => iglaxGsmHwModel ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GsmHwModelTitle),
            uniqueName: SettingUniqueName.IglaxGsmHwModel,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_GSM_HW_MODEL
                ),
            details: StringSettingDetails.CreatePlain(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Like the GSM hardware model descriptor, it is named without the Sidecar suffix and read
        /// as a plain string. It targets PARAM_ID_IGLA_GSM_SW_VERSION.
        /// </summary>
        private static ISettingSidecar IglaxGsmSwVersion => iglaxGsmSwVersion ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GsmSwVersionTitle),
            uniqueName: SettingUniqueName.IglaxGsmSwVersion,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_GSM_SW_VERSION
                ),
            details: StringSettingDetails.CreatePlain(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A trigger-type setting for PARAM_ID_IGLA_MIRR_CTL on the IGLA server code, titled from
        /// MirrCtlTitle.
        /// </summary>
        private static ISettingSidecar IglaxMirrCtlSidecar => iglaxMirrCtlSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.MirrCtlTitle),
            uniqueName: SettingUniqueName.IglaxMirrCtl,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_MIRR_CTL
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A trigger-type setting for PARAM_ID_IGLA_COMFORT, built like the other trigger
        /// descriptors in this group.
        /// </summary>
        private static ISettingSidecar IglaxComfortSidecar => iglaxComfortSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ComfortTitle),
            uniqueName: SettingUniqueName.IglaxComfort,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_COMFORT
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A trigger-type setting for PARAM_ID_IGLA_WO, with the unique name IglaxWO.
        /// </summary>
        private static ISettingSidecar IglaxWOSidecar => iglaxWOSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.WOTitle),
            uniqueName: SettingUniqueName.IglaxWO,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_WO
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A trigger-type setting for PARAM_ID_IGLA_SPEED_LOCK, titled from SpeedLockTitle.
        /// </summary>
        private static ISettingSidecar IglaxSpeedLockSidecar => iglaxSpeedLockSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SpeedLockTitle),
            uniqueName: SettingUniqueName.IglaxSpeedLock,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SPEED_LOCK
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A trigger-type setting for PARAM_ID_IGLA_IGN_UNLOCK, titled from IgnUnlockTitle.
        /// </summary>
        private static ISettingSidecar IglaxIgnUnlockSidecar => iglaxIgnUnlockSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.IgnUnlockTitle),
            uniqueName: SettingUniqueName.IglaxIgnUnlock,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_IGN_UNLOCK
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A trigger-type setting for PARAM_ID_IGLA_P_ESB, with the unique name IglaxPEsb.
        /// </summary>
        private static ISettingSidecar IglaxPEsbSidecar => iglaxPEsbSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PEsbTitle),
            uniqueName: SettingUniqueName.IglaxPEsb,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_P_ESB
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Constrained to the AhjModeValues list, a member of SettingsFactory, through
        /// ListItemUint8SettingDetails. The list entries must therefore fit the 8-bit unsigned item
        /// type.
        /// </summary>
        private static ISettingSidecar IglaxAHJSidecar => iglaxAHJSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AHJTitle),
            uniqueName: SettingUniqueName.IglaxAHJ,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_AHJ
                ),
            details: new ListItemUint8SettingDetails(AhjModeValues),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// Another 8-bit list setting, whose choices come from IglaxAuthModeValues. It targets
        /// PARAM_ID_IGLA_AUTH_MODE.
        /// </summary>
        private static ISettingSidecar IglaxAuthModeSidecar => iglaxAuthModeSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeTitle),
            uniqueName: SettingUniqueName.IglaxAuthMode,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_AUTH_MODE
                ),
            details: new ListItemUint8SettingDetails(IglaxAuthModeValues),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A trigger-type setting for PARAM_ID_IGLA_IMMO_BLOCK, titled from ImmoBlockTitle.
        /// </summary>
        private static ISettingSidecar IglaxImmoBlockSidecar => iglaxImmoBlockSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ImmoBlockTitle),
            uniqueName: SettingUniqueName.IglaxImmoBlock,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_IMMO_BLOCK
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A trigger-type setting for PARAM_ID_IGLA_OUT_LOCK_INVERT, titled from
        /// OutLockInvertTitle.
        /// </summary>
        private static ISettingSidecar IglaxOutLockInvertSidecar => iglaxOutLockInvertSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.OutLockInvertTitle),
            uniqueName: SettingUniqueName.IglaxOutLockInvert,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_OUT_LOCK_INVERT
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// A trigger-type setting for PARAM_ID_IGLA_CAR_FIND_SIREN, titled from CarFindSirenTitle.
        /// </summary>
        private static ISettingSidecar IglaxCarFindSirenSidecar => iglaxCarFindSirenSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.CarFindSirenTitle),
            uniqueName: SettingUniqueName.IglaxCarFindSiren,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_CAR_FIND_SIREN
                ),
            details: TriggerSettingDetails.Create(),
            forceMode: ForceMode.Unset,
            SettingTags.None);

        /// <summary>
        /// The only descriptor in this file created with ForceMode.ReadMode; every other one passes
        /// ForceMode.Unset. Its choices come from the 8-bit list ServiceModeValues, and it targets
        /// PARAM_ID_IGLA_SERVICE_MODE.
        /// </summary>
        private static ISettingSidecar IglaxServiceModeSidecar => iglaxServiceModeSidecar ??= new DefaultSettingSidecar(
            title: CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeTitle),
            uniqueName: SettingUniqueName.IglaxServiceMode,
            model: new DefaultGetSetParamDeviceInteroperability(
                SERVER_CODE_TYPE.SERVER_CODE_IGLA,
                PARAM_ID_TYPE.PARAM_ID_IGLA_SERVICE_MODE
                ),
            details: new ListItemUint8SettingDetails(ServiceModeValues),
            forceMode: ForceMode.ReadMode,
            SettingTags.None);
    }
}
