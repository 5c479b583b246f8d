/*
 * Builds the setting sidecar lists and setting collection groups that the settings factory hands
 * out for each device kind, choosing entries from the device's type, its NRF and STM firmware
 * versions and the running environment. The Igla builders append sidecars step by step behind type
 * and version checks, and the gyro selectors turn an NRF version into the matching setting details
 * and force mode. The group builders wrap fixed or version-dependent lists in a
 * SettingCollectionGroup with a localized title, a group tag and an advanced flag. The Klb and
 * Zond properties create each sidecar on first use and then return that same instance.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
    public partial class SettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// Assembles the generic Igla read-write sidecar list from three device properties: the NRF
        /// device type, the NRF version and the STM version. Items are appended in a fixed sequence
        /// and each conditional Add sits at a set point, so moving a block changes where that
        /// sidecar lands in the returned list. The method reads .Value on all three properties
        /// directly, so they must already be filled in before it is called. It is an instance
        /// method because it needs environmentService.
        /// </summary>
        private IReadOnlyList<ISettingSidecar> BuildIglaReadWriteGenericSidecars(IDeviceProperties deviceProperties)
        {
            var deviceTypeIdentity = deviceProperties.NRFDeviceType.Value;
            var nrfVersion = deviceProperties.NRFVersion.Value;
            var stmVersion = deviceProperties.STMVersion.Value;
            // Only major and minor are compared. Traces: 7.5 gives 7 == 7 and 5 > 4, so Unset; 7.4
            // gives ReadMode; 8.0 gives Unset; 6.9 gives ReadMode. Only the HID mode sidecar built
            // further down uses this value.
            var hidForceMode = (nrfVersion.MajorVersion > 7) || (nrfVersion.MajorVersion == 7 && nrfVersion.MinorVersion > 4) ? ForceMode.Unset : ForceMode.ReadMode;

            var sidecars = new List<ISettingSidecar>
            {
                IglaMirrCtlSidecar,
                IglaComfortSidecar,
                IglaWOSidecar,
                IglaSpeedLockSidecar,
                IglaIgnUnlockSidecar,
                IglaPEsbSidecar,
            };

            // The AHJ sidecar is left out when the environment reports an Aw version. When it is
            // added, it sits between PEsb and PAdd.
            if (!this.environmentService.IsAwVersion())
            {
                sidecars.Add(IglaAHJSidecar);
            }
            sidecars.AddRange(
                new List<ISettingSidecar>
                {
                    IglaPAddSidecar,
                    IglaServiceModeAutoTimeoutSidecar,
                    IglaServiceModeRestAutoTimeoutSidecar,
                 });

            // Slave-family devices get the slave activation sidecar here, ahead of ImmoBlock.
            if (deviceTypeIdentity.IsIglaSlaveFamilyDescriptor())
            {
                sidecars.Add(IglaSlaveSysActivSidecar);

                // Example: a slave device at STM 3.8.1 or lower gets both SlaveSysActiv and
                // AnalogSirenOn. At 3.9 it gets only SlaveSysActiv, and from then on it picks up
                // the 3.9 block further down.
                if (stmVersion.LessOrEqualsTo(3, 8, 1))
                {
                    sidecars.Add(IglaAnalogSirenOnSidecar);
                }
            }

            // ImmoBlock is added for every device, whatever its type or version.
            sidecars.Add(IglaImmoBlockSidecar);

            // The HID mode sidecar is built fresh on each call rather than taken from a shared
            // property, because its force mode depends on this device's NRF version. It is skipped
            // for devices without NRF and for the Silver family.
            if (!deviceProperties.IsDeviceWithoutNRF() && !deviceTypeIdentity.IsIglaSilverFamilyDescriptor())
            {
                sidecars.Add(
                    new DefaultSettingSidecar(
                        CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HIDModeText),
                        SettingUniqueName.IglaHIDMode,
                        new DefaultGetSetParamDeviceInteroperability(
                                SERVER_CODE_TYPE.MASTER,
                                PARAM_ID_TYPE.HID_MODE),
                        new ListItemUint8SettingDetails(hidMode),
                        hidForceMode,
                        SettingTags.None));
            }

            sidecars.Add(IglaEcoModSidecar);

            // M-family devices get no auth mode sidecar at all. Slave devices get the slave
            // variant, and every other type gets IglaAuthModeSidecar. The two variants never
            // appear together.
            if (!deviceTypeIdentity.IsIglaMFamilyDescriptor())
            {
                if (deviceTypeIdentity.IsIglaSlaveFamilyDescriptor())
                {
                    sidecars.Add(IglaSlaveAuthModeSidecar);
                }
                else
                {
                    sidecars.Add(IglaAuthModeSidecar);
                }
            }

            // From STM 3.9 the four AEB and speed-over-warning sidecars are appended together in
            // this order.
            if (stmVersion.GreatherOrEqualsTo(3, 9))
            {
                sidecars.AddRange(
                    new[]
                    {
                        IglaAebLogicTypeSidecar,
                        IglaSpdOverWarningSidecar,
                        IglaSpdOverWarningValueSidecar,
                        IglaSpdOverWarningHistRstSidecar,
                    });

                // Hands-free is added only inside the 3.9 branch, so a slave or Pro device below
                // STM 3.9 never gets it.
                if (deviceTypeIdentity.IsIglaSlaveFamilyDescriptor() ||
                    deviceTypeIdentity.IsIglaProFamilyDecriptor())
                {
                    sidecars.Add(IglaHandsFreeSidecar);
                }
            }

            // Three separate 3.10 checks follow, and together they fix the order. Example: a slave
            // device at STM 3.10 ends with EsbAfterEbOpt, then OffTagDetect and TagDetectionTOut,
            // then DiagBlock.
            if (stmVersion.GreatherOrEqualsTo(3, 10))
            {
                sidecars.Add(IglaEsbAfterEbOptSidecar);
            }

            // The tag detection pair needs both the slave family and STM 3.10 or later. A
            // non-slave device at 3.10 gets only EsbAfterEbOpt and DiagBlock.
            if (deviceTypeIdentity.IsIglaSlaveFamilyDescriptor() && stmVersion.GreatherOrEqualsTo(3, 10))
            {
                sidecars.AddRange(
                    new[]
                    {
                        IglaSlaveOffTagDetectSidecar,
                        IglaSlaveTagDetectionTOutSidecar
                    });
            }

            if (stmVersion.GreatherOrEqualsTo(3,10))
            {
                sidecars.Add(IglaDiagBlockSidecar);
            }

            // The list is handed back through the read-only interface, so callers can read it but
            // cannot append through that type.
            return sidecars;
        }

        /// <summary>
        /// Builds the Igla slave read-write list: three fixed sidecars followed by four gyro level
        /// sidecars. The gyro sidecars' details and force modes are picked from the NRF version.
        /// All four gyro sidecars are constructed on every call.
        /// </summary>
        private static IReadOnlyList<ISettingSidecar> BuildIglaSlaveReadWriteSidecars(IDeviceProperties deviceProperties)
        {
            var numericVersion = deviceProperties.NRFVersion.Value;

            // LessOrEqualsTo(7, 4) is true for 7.4 and below. Roll and both shock sidecars then
            // get ReadMode, and from 7.5 upward they get Unset.
            var isLessNRF78 = numericVersion.LessOrEqualsTo(7, 4);
            var hidForceMode = isLessNRF78 ? ForceMode.ReadMode : ForceMode.Unset;

            var (gyroSlopeLevelSidecarDetails, gyroSlopeLevelSidecarForceMode) = SelectGyroSlopeLevelForIgla(numericVersion);
            // A force mode set by the slope selector takes priority. Only when it returns Unset
            // does the 7.4 rule decide. Traces: 7.8 gives ReadMode from the selector; 7.2 gives
            // Unset from the selector, then ReadMode because 7.2 ≤ 7.4; 7.5 gives Unset from both.
            var forceModeSlopeUpated = gyroSlopeLevelSidecarForceMode == ForceMode.Unset
                ? isLessNRF78 ? ForceMode.ReadMode : ForceMode.Unset
                : gyroSlopeLevelSidecarForceMode;
            var gyroRollLevelSidecarDetails = SelectGyroRollLevelForIgla(numericVersion);
            var gyroShock1LevelSidecarDetails = SelectGyroShock1LevelForIgla(numericVersion);
            var gyroShock2LevelSidecarDetails = SelectGyroShock2LevelForIgla(numericVersion);

            // The list holds, in order, siren info signal, siren beep timeout and gyro on, then
            // roll, slope, shock 1 and shock 2. All four gyro sidecars address
            // SERVER_CODE_TYPE.MASTER, each with its own PARAM_ID.
            var sidecars = new List<ISettingSidecar>
            {
                IglaSirenInfoSignalSidecar,
                IglaSirenBeepTimeoutSidecar,
                IglaGyroOnSidecar,
                new DefaultSettingSidecar(
                    CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroRollLevelTitle),
                    SettingUniqueName.IglaGyroRollLevel,
                    new DefaultGetSetParamDeviceInteroperability(
                                SERVER_CODE_TYPE.MASTER,
                                PARAM_ID_TYPE.GYRO_ROLL_LEVEL),
                    gyroRollLevelSidecarDetails,
                    hidForceMode,
                    SettingTags.None),
                new DefaultSettingSidecar(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroSlopeLevelTitle),
                SettingUniqueName.IglaGyroSlopeLevel,
                new DefaultGetSetParamDeviceInteroperability(
                            SERVER_CODE_TYPE.MASTER,
                            PARAM_ID_TYPE.GYRO_SLOPE_LEVEL),
                            gyroSlopeLevelSidecarDetails,
                            forceModeSlopeUpated,
                            SettingTags.None),
                new DefaultSettingSidecar(
                    CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroShock1LevelTitle),
                    SettingUniqueName.IglaGyroShock1Level,
                    new DefaultGetSetParamDeviceInteroperability(
                                SERVER_CODE_TYPE.MASTER,
                                PARAM_ID_TYPE.GYRO_SHOCK_LEVEL_1),
                    gyroShock1LevelSidecarDetails,
                    hidForceMode,
                    SettingTags.None),
                new DefaultSettingSidecar(
                    CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.GyroShock2LevelTitle),
                    SettingUniqueName.IglaGyroShock2Level,
                    new DefaultGetSetParamDeviceInteroperability(
                                SERVER_CODE_TYPE.MASTER,
                                PARAM_ID_TYPE.GYRO_SHOCK_LEVEL_2),
                    gyroShock2LevelSidecarDetails,
                    hidForceMode,
                    SettingTags.None),
            };

            return sidecars;
        }

        /// <summary>
        /// There are two bands. NRF 7.9 and later gets the 0, 255, 1 details with flags false,
        /// false, true. Anything older gets the 0, 5, 1 details with flags true, true, false. A new
        /// details object is returned on each call.
        /// </summary>
        private static ISettingDetails SelectGyroRollLevelForIgla(FirmwareNumericVersion numericVersion)
        {
            ISettingDetails result;
            if (numericVersion.GreatherOrEqualsTo(7, 9))
            {
                result = new ListUint8SettingsDetails(0, 255, 1, false, false, true);
            }
            else
            {
                result = new ListUint8SettingsDetails(0, 5, 1, true, true, false);
            }

            return result;
        }

        /// <summary>
        /// Returns the slope details together with a force mode that stays Unset unless the warning
        /// band is hit. The checks run in order, and the first one that matches wins.
        /// </summary>
        private static (ISettingDetails, ForceMode) SelectGyroSlopeLevelForIgla(FirmwareNumericVersion numericVersion)
        {
            ISettingDetails result;
            var forceMode = ForceMode.Unset;
            if (numericVersion.GreatherOrEqualsTo(7, 9))
            {
                // NRF 7.9 and later uses the same 0, 255, 1 details as roll and shock.
                result = new ListUint8SettingsDetails(0, 255, 1, false, false, true);
            }
            else if (numericVersion.LessOrEqualsTo(7, 8) && numericVersion.GreatherOrEqualsTo(7, 7))
            {
                // Versions 7.7 through 7.8 get warning text instead of an editable value, and the
                // force mode is set to ReadMode. The warning string is read once, when the details
                // are built, not through ObserveI18n like the titles.
                result = new TextSettingsDetails(InformationIcon.Warning, AppBase.IglaSettings.GyroSlopeLevelWarinigForNRF78Title);
                forceMode = ForceMode.ReadMode;
            }
            else if (numericVersion.LessOrEqualsTo(7, 2))
            {
                // Versions up to 7.2 share the 0, 5, 1 details that SelectGyroRollLevelForIgla
                // uses for older firmware.
                result = new ListUint8SettingsDetails(0, 5, 1, true, true, false);
            }
            else
            {
                // All remaining versions land here, for example 7.5: 7.5 is not ≥ 7.9, not within
                // 7.7 to 7.8, and not ≤ 7.2. They get the 0, 100, 1 details with flags false,
                // false, true.
                result = new ListUint8SettingsDetails(0, 100, 1, false, false, true);
            }

            return (result, forceMode);
        }

        /// <summary>
        /// NRF 7.9 and later gets the 0, 255, 1 details. Older versions choose from the
        /// gyroShockLevel1 item list instead.
        /// </summary>
        private static ISettingDetails SelectGyroShock1LevelForIgla(FirmwareNumericVersion numericVersion)
        {
            ISettingDetails result;
            if (numericVersion.GreatherOrEqualsTo(7, 9))
            {
                result = new ListUint8SettingsDetails(0, 255, 1, false, false, true);
            }
            else
            {
                result = new ListItemUint8SettingDetails(gyroShockLevel1);
            }

            return result;
        }

        /// <summary>
        /// Same split as shock 1, but older versions use the gyroShockLevel2 item list.
        /// </summary>
        private static ISettingDetails SelectGyroShock2LevelForIgla(FirmwareNumericVersion numericVersion)
        {
            ISettingDetails result;
            if (numericVersion.GreatherOrEqualsTo(7, 9))
            {
                result = new ListUint8SettingsDetails(0, 255, 1, false, false, true);
            }
            else
            {
                result = new ListItemUint8SettingDetails(gyroShockLevel2);
            }

            return result;
        }

        /// <summary>
        /// Builds the TS100 read-only group: a non-advanced group under the GenericReadOnly tag
        /// holding the two version sidecars.
        /// </summary>
        private static SettingCollectionGroup BuildTS100ReadOnlyGroup()
        {
            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadOnlySettingsTabName),
                groupTag: SettingCollectionTags.GenericReadOnly,
                isAdvanced: false,
                new ISettingSidecar[]
                {
                    Ts100SoftVersionSidecar,
                    Ts100SoftVersionStrStmSidecar
                });
        }

        /// <summary>
        /// Builds the TS100 read-write group from nine fixed sidecars, titled with the read-write
        /// tab name. It passes SettingCollectionTags.GenericReadOnly as its tag.
        /// </summary>
        private static SettingCollectionGroup BuildTS100ReadWriteGroup()
        {
            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadWriteSettingsTabName),
                groupTag: SettingCollectionTags.GenericReadOnly,
                isAdvanced: false,
                new ISettingSidecar[]
                {
                    Ts100BuzzerVolumeSizecar,
                    Ts100BuzzerTriggerSizecar,
                    Ts100TimeToSleepMode,
                    Ts100MemoryFeatureSidecar,
                    Ts100PulsePeriodSidecar,
                    Ts100LeftHandFeatureSidecar,
                    Ts100FlashlightOperatingAfterPushSidecar,
                    Ts100FlashlightOperationAfterTappingSidecar,
                    Ts100AutoShutdownDelaySidecar
                });
        }
        /// <summary>
        /// Builds the IglaX read-only group from seven fixed sidecars: serial number, versions,
        /// barcode, descriptor name and service mode. It needs no device properties.
        /// </summary>
        private static SettingCollectionGroup BuildIglaXReadOnlyGroup()
        {
            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadOnlySettingsTabName),
                groupTag: SettingCollectionTags.GenericReadOnly,
                isAdvanced: false,
                new ISettingSidecar[]
                {
                    IglaxSerialNumberSidecar,
                    IglaxSoftVersionSidecar,
                    IglaxSoftVersionStrStmSidecar,
                    IglaxSoftVersionStrNrfSidecar,
                    IglaxBarcodeSidecar,
                    IglaxSwinfDescNameSidecar,
                    IglaxServiceModeSidecar
                });
        }

        /// <summary>
        /// Builds the IglaX advanced read-only group. It is the only group in these builders
        /// created with isAdvanced set to true, and it uses the GenericAdvancedReadOnly tag. It
        /// holds twelve hardware and version sidecars, GSM model and software included.
        /// </summary>
        private static SettingCollectionGroup BuildIglaXAdvancedReadOnlyGroup()
        {
            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AdvancedReadOnlySettingsTitle),
                groupTag: SettingCollectionTags.GenericAdvancedReadOnly,
                isAdvanced: true,
                new ISettingSidecar[]
                {
                    IglaxHwRevisionSidecar,
                    IglaxProductionDateSidecar,
                    IglaxFlasherVersionSidecar,
                    IglaxNrfVersionSidecar,
                    IglaxDevTypeSidecar,
                    IglaxDescIdSidecar,
                    IglaxMicrobootVersionSidecar,
                    IglaxMicrobootRevisionSidecar,
                    IglaxBootVersionSidecar,
                    IglaxBootRevisionSidecar,
                    IglaxGsmHwModel,
                    IglaxGsmSwVersion
                });
        }

        /// <summary>
        /// Builds the IglaX autostart group from ten fixed sidecars, tagged IglaxAutostartGroup.
        /// The list is created new on each call.
        /// </summary>
        private static SettingCollectionGroup BuildIglaXAutostartGroup()
        {
            var sidecars = new List<ISettingSidecar>
            {
                IglaxAutostartCtlModeSidecar,
                IglaxGearboxIsManualSidecar,
                IglaxAutostartNeutralUserEndSidecar,
                IglaxAutostartControlSlaveSidecar,
                IglaxAutostartControlExternalPinSidecar,
                IglaxAutostartUMinSidecar,
                IglaxAutostartTimeSidecar,
                IglaxIndicationByAutostartSidecar,
                IglaxAzStopModeSidecar,
                IglaxAzEngineTypeSidecar,
            };

            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadWriteSettingsAutostartTitle),
                groupTag: SettingCollectionTags.IglaxAutostartGroup,
                isAdvanced: false,
                sidecars);
        }

        /// <summary>
        /// Builds the IglaX GSM group. Its contents depend on the STM version, which is read
        /// through .Value without a check.
        /// </summary>
        private static SettingCollectionGroup BuildIglaXGSMGroup(IDeviceProperties deviceProperties)
        {
            var sidecars = new List<ISettingSidecar>();

            // APN auto is added only from STM 1.2.1, and when present it comes first. Example: at
            // 1.2.0 the group starts with APN name and holds five sidecars; at 1.2.1 it holds six.
            if (deviceProperties.STMVersion.Value.GreatherOrEqualsTo(1, 2, 1))
            {
                sidecars.Add(IglaxAPNAutoSidecar);
            }

            // The five APN and timeout sidecars are always appended after the optional APN auto
            // entry.
            sidecars.AddRange(new[]
            {
                IglaxAPNNameSidecar,
                IglaxAPNLoginSidecar,
                IglaxAPNPassSidecar,
                IglaxTrackTOutSidecar,
                IglaxBeaconTOutSidecar
            });

            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadWriteSettingsGSMTitle),
                groupTag: SettingCollectionTags.IglaxGSMGroup,
                isAdvanced: false,
                sidecars);
        }

        /// <summary>
        /// Builds the IglaX comfort group from six fixed sidecars, ending with eco mode. This
        /// mirrors the comfort entries at the head of the generic Igla list, but with no
        /// conditions.
        /// </summary>
        private static SettingCollectionGroup BuildIglaXComfortFunctionsGroup()
        {
            var sidecars = new List<ISettingSidecar>
            {
                IglaxMirrCtlSidecar,
                IglaxComfortSidecar,
                IglaxWOSidecar,
                IglaxSpeedLockSidecar,
                IglaxIgnUnlockSidecar,
                IglaxEcoModSidecar
            };

            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadWriteSettingsComfortTitle),
                groupTag: SettingCollectionTags.IglaxComfortGroup,
                isAdvanced: false,
                sidecars);
        }

        /// <summary>
        /// Builds the IglaX alarming group from fourteen fixed sidecars. It mixes slave and tag
        /// detection entries with siren, headlight source and all four gyro levels. Unlike the Igla
        /// slave builder, it applies no version checks.
        /// </summary>
        private static SettingCollectionGroup BuildIglaXAlarmingGroup()
        {
            var sidecars = new List<ISettingSidecar>
            {
                IglaxSlaveSysActivSidecar,
                IglaxSlaveOffTagDetectSidecar,
                IglaxSlaveTagDetectionTOutSidecar,
                IglaxDoorLockArmDisarmCtlSidecar,
                IglaxSirenInfoSignalSidecar,
                IglaxCarFindSirenSidecar,
                IglaxHlSourceSidecar,
                IglaxGyroAlarmHandleSidecar,
                IglaxGyroOnSidecar,
                IglaxGyroRollLevelSidecar,
                IglaxGyroSlopeLevelSidecar,
                IglaxGyroShock1LevelSidecar,
                IglaxGyroShock2LevelSidecar,
                IglaxSirenBeepTimeoutSidecar,
            };

            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadWriteSettingsAlarmingTitle),
                groupTag: SettingCollectionTags.IglaxAlarmingGroup,
                isAdvanced: false,
                sidecars);
        }

        /// <summary>
        /// Builds the IglaX keyless group from two fixed sidecars, HbCtl and Auth, tagged
        /// IglaxKeylessGroup.
        /// </summary>
        private static SettingCollectionGroup BuildIglaXKeylessGroup()
        {
            var sidecars = new List<ISettingSidecar>
            {
                IglaxHbCtlSidecar,
                IglaxAuthSidecar
            };
            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadWriteSettingsKeylessTitle),
                groupTag: SettingCollectionTags.IglaxKeylessGroup,
                isAdvanced: false,
                sidecars);
        }

        /// <summary>
        /// Builds the IglaX immo group. It is an instance method because the AHJ entries depend on
        /// environmentService.
        /// </summary>
        private SettingCollectionGroup BuildIglaXImmoGroup()
        {
            var sidecars = new List<ISettingSidecar>
            {
                IglaxPEsbSidecar,
                IglaxEbsAfterEbOptSidecar,
                IglaxImmoBlockSidecar,
                IglaxAuthModeSidecar,
            };

            // Outside an Aw version, both AHJ and AHJ per-tag are appended after auth mode. Under
            // an Aw version the group holds just the first four sidecars.
            if (!environmentService.IsAwVersion())
            {
                sidecars.Add(IglaxAHJSidecar);
                sidecars.Add(IglaxAHJPerTagSidecar);
            }

            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadWriteSettingsImmoTitle),
                groupTag: SettingCollectionTags.IglaxImmoGroup,
                isAdvanced: false,
                sidecars);
        }

        /// <summary>
        /// Builds the IglaX miscellaneous read-write group. The only variable part is which
        /// descriptor config sidecar comes first.
        /// </summary>
        private static SettingCollectionGroup BuildIglaXReadWriteGroup(FirmwareNumericVersion numericVersion)
        {
            // The V2 descriptor config sidecar is used from version 1.1. Example: 1.0 selects
            // IglaxDescrConfigNumSidecar, while 1.1 or 2.0 selects IglaxDescrConfigNumSidecarV2.
            // The other four entries do not change.
            var IsNumericVersionV2 = numericVersion.GreatherOrEqualsTo(1, 1);

            var sidecars = new List<ISettingSidecar>
            {
                (IsNumericVersionV2 ? IglaxDescrConfigNumSidecarV2 : IglaxDescrConfigNumSidecar),
                IglaxHIDModeSidecar,
                IglaxAvbModeSidecar,
                IglaxServiceModeAutoTimeoutSidecar,
                IglaxServiceModeRestAutoTimeoutSidecar,
            };

            return new SettingCollectionGroup(
                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ReadWriteSettingsTabName),
                groupTag: SettingCollectionTags.IglaxMiscGroup,
                isAdvanced: false,
                sidecars);
        }

        /// <summary>
        /// The first read creates the sidecar and stores it in klbSoftVersionSidecar. Every later
        /// read returns that same instance, and the Klb and Zond properties below follow the same
        /// pattern. The soft version value is shown through date-time special-case details.
        /// </summary>
        private static ISettingSidecar KlbSoftVersionSidecar =>
            klbSoftVersionSidecar ?? (klbSoftVersionSidecar = new DefaultSettingSidecar(
                                          CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SoftVersionTitle),
                                          SettingUniqueName.KlbSoftVersion,
                                          new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.SOFT_VERSION),
                                          SpecialCaseSettingDetails.CreateDateTime(),
                                          ForceMode.Unset,
                                          SettingTags.None));

        /// <summary>
        /// The STM version string is read from SERVER_CODE_TYPE.ANOTHER as plain string details.
        /// </summary>
        private static ISettingSidecar KlbSoftVersionStrStmSidecar =>
            klbSoftVersionStrStmSidecar ?? (klbSoftVersionStrStmSidecar = new DefaultSettingSidecar(
                                                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SoftVersionStrStmTitle),
                                                SettingUniqueName.KlbSoftVersionStrStm,
                                                new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.SOFTWARE_VERSION_STR),
                                                StringSettingDetails.CreatePlain(),
                                                ForceMode.Unset,
                                                SettingTags.None));

        /// <summary>
        /// Uses the same SOFTWARE_VERSION_STR parameter as the STM property above, but addresses
        /// SERVER_CODE_TYPE.MASTER. The server code alone tells the two version strings apart.
        /// </summary>
        private static ISettingSidecar KlbSoftVersionStrNrfSidecar =>
            klbSoftVersionStrNrfSidecar ?? (klbSoftVersionStrNrfSidecar = new DefaultSettingSidecar(
                                                CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SoftVersionStrNrfTitle),
                                                SettingUniqueName.KlbSoftVersionStrNrf,
                                                new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.MASTER, PARAM_ID_TYPE.SOFTWARE_VERSION_STR),
                                                StringSettingDetails.CreatePlain(),
                                                ForceMode.Unset,
                                                SettingTags.None));

        /// <summary>
        /// Reads the descriptor name as a plain string from SERVER_CODE_TYPE.ANOTHER, with no
        /// forced mode.
        /// </summary>
        private static ISettingSidecar KlbSwinfDescNameSidecar =>
            klbSwinfDescNameSidecar ?? (klbSwinfDescNameSidecar = new DefaultSettingSidecar(
                                            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SwinfDescNameTitle),
                                            SettingUniqueName.KlbSwinfDescName,
                                            new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.SWINF_DESC_NAME),
                                            StringSettingDetails.CreatePlain(),
                                            ForceMode.Unset,
                                            SettingTags.None));

        /// <summary>
        /// The service mode is presented through the ServiceModeValues item list. The ReadMode
        /// force mode is fixed here for every device, unlike the Igla sidecars, whose force mode
        /// follows the firmware version.
        /// </summary>
        private static ISettingSidecar KlbServiceModeSidecar =>
            klbServiceModeSidecar ?? (klbServiceModeSidecar = new DefaultSettingSidecar(
                                          CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeTitle),
                                          SettingUniqueName.KlbServiceMode,
                                          new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.SERVICE_MODE),
                                          new ListItemUint8SettingDetails(ServiceModeValues),
                                          ForceMode.ReadMode,
                                          SettingTags.None));

        /// <summary>
        /// The auth value is chosen from the KlbAuthModes item list, read from
        /// SERVER_CODE_TYPE.ANOTHER using the AUTHORIZED_ACCES parameter id as spelled.
        /// </summary>
        private static ISettingSidecar KlbAuthSidecar =>
            klbAuthSidecar ?? (klbAuthSidecar = new DefaultSettingSidecar(
                                   CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.KlbAuthTitle),
                                   SettingUniqueName.KlbAuth,
                                   new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.AUTHORIZED_ACCES),
                                   new ListItemUint8SettingDetails(KlbAuthModes),
                                   ForceMode.Unset,
                                   SettingTags.None));

        /// <summary>
        /// Ext pin auth and the three properties that follow (out lock invert, HbCtl and PAdd) all
        /// use TriggerSettingDetails with ForceMode.Unset. They differ only in title, unique name
        /// and parameter id.
        /// </summary>
        private static ISettingSidecar KlbExtPinAuthSidecar =>
            klbExtPinAuthSidecar ?? (klbExtPinAuthSidecar = new DefaultSettingSidecar(
                                         CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExtPinAuthTitle),
                                         SettingUniqueName.KlbExtPinAuth,
                                         new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.EXT_PIN_AUTH_REQ),
                                         TriggerSettingDetails.Create(),
                                         ForceMode.Unset,
                                         SettingTags.None));

        private static ISettingSidecar KlbOutLockInvertSidecar =>
            klbOutLockInvertSidecar ?? (klbOutLockInvertSidecar = new DefaultSettingSidecar(
                                            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.OutLockInvertTitle),
                                            SettingUniqueName.KlbOutLockInvert,
                                            new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.OUT_LOCK_INVERT),
                                            TriggerSettingDetails.Create(),
                                            ForceMode.Unset,
                                            SettingTags.None));

        private static ISettingSidecar KlbHbCtlSidecar =>
            klbHbCtlSidecar ?? (klbHbCtlSidecar = new DefaultSettingSidecar(
                                    CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.KlbHbCtlTitle),
                                    SettingUniqueName.KlbHbCtl,
                                    new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.HB_CTL),
                                    TriggerSettingDetails.Create(),
                                    ForceMode.Unset,
                                    SettingTags.None));

        private static ISettingSidecar KlbPAddSidecar =>
            klbPAddSidecar ?? (klbPAddSidecar = new DefaultSettingSidecar(
                                   CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PAddTitle),
                                   SettingUniqueName.KlbPAdd,
                                   new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.P_ADD),
                                   TriggerSettingDetails.Create(),
                                   ForceMode.Unset,
                                   SettingTags.None));

        /// <summary>
        /// Like KlbSoftVersionSidecar, this reads SOFT_VERSION from SERVER_CODE_TYPE.ANOTHER with
        /// date-time details and the same title. It is cached in its own field under the
        /// ZondSoftVersion unique name.
        /// </summary>
        private static ISettingSidecar ZondSoftVersionSidecar =>
            zondSoftVersionSidecar ?? (zondSoftVersionSidecar = new DefaultSettingSidecar(
                                           CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SoftVersionTitle),
                                           SettingUniqueName.ZondSoftVersion,
                                           new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.ANOTHER, PARAM_ID_TYPE.SOFT_VERSION),
                                           SpecialCaseSettingDetails.CreateDateTime(),
                                           ForceMode.Unset,
                                           SettingTags.None));
    }
}
