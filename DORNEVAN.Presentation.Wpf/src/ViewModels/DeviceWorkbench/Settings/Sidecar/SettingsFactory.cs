/*
 * Builds the list of setting groups a device settings view gets for one connected device, and
 * caches each built list in this factory instance. SelectSuitableSettingsForDevice goes through
 * BuildNewOrGetFromCache, which folds several device properties into an int key and calls
 * BuildSettings only on a cache miss. BuildSettings tests the device against a chain of family
 * predicates and hands off to one per-family builder. Each builder assembles
 * SettingCollectionGroup objects (read-only, read-write and, for most families, advanced
 * read-only) from sidecars, adding some entries only for certain device types or firmware
 * versions. The sidecar fields are static, so every factory instance shares them, while the cache
 * belongs to one instance.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;
using IglaLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using DORNEVAN.I18N.AppBase;
using static DORNEVAN.I18N.CultureService;
using static DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags.SettingCollectionTags;
using static DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags.SettingTags;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public partial class SettingsFactory : ISettingsFactory
{
    private readonly IEnvironmentService environmentService;
    /// <summary>
    /// Maps the combined key from BuildNewOrGetFromCache to the group list built for it. It is
    /// created as a ConcurrentDictionary, so lookups and indexer writes from parallel callers are
    /// synchronised. Two callers that miss the same key at the same moment both build a list, and
    /// the later write is the one stored.
    /// </summary>
    private readonly IDictionary<int, IEnumerable<SettingCollectionGroup>> cachedSettings;

    public const int AlarmButtonTag = 1;

    /// <summary>
    /// Sidecar slots for the Klb builders. Like every sidecar field below, each is static, so one
    /// slot is shared by all factory instances and all cached lists, not copied per device.
    /// </summary>
    private static ISettingSidecar klbSoftVersionSidecar;
    private static ISettingSidecar klbSoftVersionStrStmSidecar;
    private static ISettingSidecar klbSoftVersionStrNrfSidecar;
    private static ISettingSidecar klbSwinfDescNameSidecar;
    private static ISettingSidecar klbServiceModeSidecar;
    private static ISettingSidecar klbAuthSidecar;
    private static ISettingSidecar klbExtPinAuthSidecar;

    private static ISettingSidecar klbOutLockInvertSidecar;
    private static ISettingSidecar klbHbCtlSidecar;
    private static ISettingSidecar klbPAddSidecar;

    /// <summary>
    /// Sidecar slots used by the Zond read-only and read-write groups.
    /// </summary>
    private static ISettingSidecar zondSoftVersionSidecar;
    private static ISettingSidecar zondSoftVersionStrStmSidecar;
    private static ISettingSidecar zondSoftVersionStrNrfSidecar;
    private static ISettingSidecar zondSwinfDescNameSidecar;
    private static ISettingSidecar zondServiceModeSidecar;
    private static ISettingSidecar zondOutLockInvertSidecar;

    /// <summary>
    /// Sidecar slots used by the Autostart read-only and read-write groups; the Autostart family
    /// borrows its advanced group from the Igla fields.
    /// </summary>
    private static ISettingSidecar autostartSoftVersionSidecar;
    private static ISettingSidecar autostartSoftVersionStrStmSidecar;
    private static ISettingSidecar autostartSoftVersionStrNrfSidecar;
    private static ISettingSidecar autostartSwinfDescNameSidecar;
    private static ISettingSidecar autostartServiceModeSidecar;
    private static ISettingSidecar autostartIndicationByAutostartSidecar;
    private static ISettingSidecar autostartAutostartControlSlaveSidecar;
    private static ISettingSidecar autostartAutostartControlExternalPinSidecar;
    private static ISettingSidecar autostartComfortSidecar;
    private static ISettingSidecar autostartGearboxIsManualSidecar;
    private static ISettingSidecar autostartPAddSidecar;
    private static ISettingSidecar autostartRadioDefaultOffSidecar;
    private static ISettingSidecar autostartTagOnAutostartBreakSidecar;
    private static ISettingSidecar autostartAzMethodSidecar;

    /// <summary>
    /// Sidecar slots for the TS100 groups. ts100TimeToSleepMode has the same type as its neighbours
    /// even though its name lacks the Sidecar suffix.
    /// </summary>
    private static ISettingSidecar ts100SoftVersionSidecar;
    private static ISettingSidecar ts100SoftVersionStrStmSidecar;
    private static ISettingSidecar ts100BuzzerVolumeSidecar;
    private static ISettingSidecar ts100BuzzerTriggerSidecar;

    private static ISettingSidecar ts100TimeToSleepMode;
    private static ISettingSidecar ts100MemoryFeatureSidecar;
    private static ISettingSidecar ts100LeftHandFeatureSidecar;
    private static ISettingSidecar ts100PulsePeriodSidecar;
    private static ISettingSidecar ts100FlashlightOperatingAfterPushSidecar;
    private static ISettingSidecar ts100FlashlightOperationAfterTappingSidecar;
    private static ISettingSidecar ts100AutoShutdownDelaySidecar;

    /// <summary>
    /// Sidecar slots for the Igla family. The advanced read-only block further down is also reused
    /// by the Autostart, Klb and Zond builders.
    /// </summary>
    private static ISettingSidecar iglaSoftVersionSidecar;
    private static ISettingSidecar iglaSoftVersionStrStmSidecar;
    private static ISettingSidecar iglaSoftVersionStrNrfSidecar;
    private static ISettingSidecar iglaSwinfDescNameSidecar;
    private static ISettingSidecar iglaSwinfFlagIOnSidecar;
    private static ISettingSidecar iglaSwinFlagServiceModeExitSidecar;

    private static ISettingSidecar iglaVersionSidecar;
    private static ISettingSidecar iglaSwinfPreambleSidecar;
    private static ISettingSidecar iglaSwinfRevisionSidecar;
    private static ISettingSidecar iglaSwinfMemorySizeSidecar;
    private static ISettingSidecar iglaFlasherVersionSidecar;
    private static ISettingSidecar iglaNrfVersionSidecar;
    private static ISettingSidecar iglaDevTypeSidecar;
    private static ISettingSidecar iglaFlagsSidecar;
    private static ISettingSidecar iglaSwinfDescIdSidecar;

    private static ISettingSidecar iglaMirrCtlSidecar;
    private static ISettingSidecar iglaComfortSidecar;
    private static ISettingSidecar iglaWOSidecar;
    private static ISettingSidecar iglaSpeedLockSidecar;
    private static ISettingSidecar iglaIgnUnlockSidecar;
    private static ISettingSidecar iglaPEsbSidecar;
    private static ISettingSidecar iglaAHJSidecar;
    private static ISettingSidecar iglaPAddSidecar;

    private static ISettingSidecar iglaServiceModeSidecar;
    private static ISettingSidecar iglaServiceModeAutoTimeoutSidecar;
    private static ISettingSidecar iglaServiceModeRestAutoTimeoutSidecar;
    private static ISettingSidecar iglaSlaveSysActivSidecar;
    private static ISettingSidecar iglaAnalogSirenOnSidecar;
    private static ISettingSidecar iglaImmoBlockSidecar;
    private static ISettingSidecar iglaEcoModSidecar;
    private static ISettingSidecar iglaSirenInfoSignalSidecar;

    private static ISettingSidecar iglaGyroOnSidecar;
    private static ISettingSidecar iglaAlarmBtnSidecar;

    private static ISettingSidecar iglaOutLockInvertSidecar;
    private static ISettingSidecar iglaAebLogicTypeSidecar;
    private static ISettingSidecar iglaSpdOverWarningSidecar;
    private static ISettingSidecar iglaSpdOverWarningValueSidecar;
    private static ISettingSidecar iglaSpdOverWarningHistRstSidecar;

    private static ISettingSidecar iglaAuthModeSidecar;
    private static ISettingSidecar iglaSlaveAuthModeSidecar;
    private static ISettingSidecar iglaHandsFreeSidecar;
    private static ISettingSidecar iglaSirenBeepTimeoutSidecar;

    private static ISettingSidecar iglaSlaveOffTagDetectSidecar;
    private static ISettingSidecar iglaSlaveTagDetectionTOutSidecar;
    private static ISettingSidecar iglaEsbAfterEbOptSidecar;

    private static ISettingSidecar iglaDiagBlockSidecar;

    /// <summary>
    /// Sidecar slots for the IglaX family, covering the read-only information, comfort,
    /// immobiliser, gyro, autostart, door lock, tag detection, GSM APN and other groups.
    /// iglaxDescrConfigNumSidecarV2 is a separate slot from iglaxDescrConfigNumSidecar.
    /// </summary>
    private static ISettingSidecar iglaxSerialNumberSidecar;
    private static ISettingSidecar iglaxSoftVersionSidecar;
    private static ISettingSidecar iglaxSoftVersionStrStmSidecar;
    private static ISettingSidecar iglaxSoftVersionStrNrfSidecar;
    private static ISettingSidecar iglaxBarcodeSidecar;
    private static ISettingSidecar iglaxSwinfDescNameSidecar;
    private static ISettingSidecar iglaxHwRevisionSidecar;
    private static ISettingSidecar iglaxProductionDateSidecar;
    private static ISettingSidecar iglaxFlasherVersionSidecar;
    private static ISettingSidecar iglaxNrfVersionSidecar;
    private static ISettingSidecar iglaxDevTypeSidecar;
    private static ISettingSidecar iglaxDescIdSidecar;
    private static ISettingSidecar iglaxMicrobootVersionSidecar;
    private static ISettingSidecar iglaxMicrobootRevisionSidecar;
    private static ISettingSidecar iglaxBootVersionSidecar;
    private static ISettingSidecar iglaxBootRevisionSidecar;
    private static ISettingSidecar iglaxGsmHwModel;
    private static ISettingSidecar iglaxGsmSwVersion;

    private static ISettingSidecar iglaxMirrCtlSidecar;
    private static ISettingSidecar iglaxComfortSidecar;
    private static ISettingSidecar iglaxWOSidecar;
    private static ISettingSidecar iglaxSpeedLockSidecar;
    private static ISettingSidecar iglaxIgnUnlockSidecar;
    private static ISettingSidecar iglaxPEsbSidecar;
    private static ISettingSidecar iglaxAHJSidecar;
    private static ISettingSidecar iglaxAuthModeSidecar;
    private static ISettingSidecar iglaxImmoBlockSidecar;
    private static ISettingSidecar iglaxOutLockInvertSidecar;
    private static ISettingSidecar iglaxCarFindSirenSidecar;
    private static ISettingSidecar iglaxServiceModeSidecar;
    private static ISettingSidecar iglaxHIDModeSidecar;
    private static ISettingSidecar iglaxSirenInfoSignalSidecar;

    private static ISettingSidecar iglaxGyroOnSidecar;
    private static ISettingSidecar iglaxGyroRollLevelSidecar;
    private static ISettingSidecar iglaxGyroSlopeLevelSidecar;
    private static ISettingSidecar iglaxGyroShock1LevelSidecar;
    private static ISettingSidecar iglaxGyroShock2LevelSidecar;

    private static ISettingSidecar iglaxAutostartSupportedSidecar;
    private static ISettingSidecar iglaxAutostartSelfLearningSidecar;
    private static ISettingSidecar iglaxAutostartUMinSidecar;
    private static ISettingSidecar iglaxAutostartTimeSidecar;
    private static ISettingSidecar iglaxIndicationByAutostartSidecar;
    private static ISettingSidecar iglaxAutostartControlSlaveSidecar;
    private static ISettingSidecar iglaxAutostartControlExternalPinSidecar;
    private static ISettingSidecar iglaxAutostartCtlModeSidecar;
    private static ISettingSidecar iglaxGearboxIsManualSidecar;
    private static ISettingSidecar iglaxAutostartNeutralUserEndSidecar;

    private static ISettingSidecar iglaxDoorLockModeSidecar;
    private static ISettingSidecar iglaxDoorLockArmDisarmCtlSidecar;

    private static ISettingSidecar iglaxServiceModeAutoTimeoutSidecar;
    private static ISettingSidecar iglaxSlaveSysActivSidecar;
    private static ISettingSidecar iglaxTrackTOutSidecar;
    private static ISettingSidecar iglaxBeaconTOutSidecar;
    private static ISettingSidecar iglaxGyroAlarmHandleSidecar;

    private static ISettingSidecar iglaxSlaveOffTagDetectSidecar;
    private static ISettingSidecar iglaxSlaveTagDetectionTOutSidecar;
    private static ISettingSidecar iglaxEbsAfterEbOptSidecar;

    private static ISettingSidecar iglaxAvbModeSidecar;

    private static ISettingSidecar iglaxHbCtlModeSidecar;

    private static ISettingSidecar iglaxAPNAutoSidecar;
    private static ISettingSidecar iglaxAPNNameSidecar;
    private static ISettingSidecar iglaxAPNLoginSidecar;
    private static ISettingSidecar iglaxAPNPassSidecar;
    private static ISettingSidecar iglaxAHJPerTagSidecar;

    private static ISettingSidecar iglaxHbCtlSidecar;
    private static ISettingSidecar iglaxAuthSidecar;
    private static ISettingSidecar iglaxHlSourceSidecar;
    private static ISettingSidecar iglaxDescrConfigNumSidecar;
    private static ISettingSidecar iglaxDescrConfigNumSidecarV2;
    private static ISettingSidecar iglaxSirenBeepTimeoutSidecar;
    private static ISettingSidecar iglaxEcoModSidecar;
    private static ISettingSidecar iglaxAzStopModeSidecar;
    private static ISettingSidecar iglaxAzEngineTypeSidecar;
    private static ISettingSidecar iglaxServiceModeRestAutoTimeoutSidecar;

    /// <summary>
    /// The cache starts empty, so the first request for each distinct key always runs a full build.
    /// </summary>
    public SettingsFactory(IEnvironmentService environmentService)
    {
        this.environmentService = environmentService;
        cachedSettings = new ConcurrentDictionary<int, IEnumerable<SettingCollectionGroup>>();
    }

    /// <summary>
    /// The public entry point always goes through the cache. Two calls whose devices share the same
    /// key get back the same list instance, not two equal lists.
    /// </summary>
    public IEnumerable<SettingCollectionGroup> SelectSuitableSettingsForDevice(IDeviceProperties deviceProperties)
    {
        return BuildNewOrGetFromCache(deviceProperties);
    }

    /// <summary>
    /// Returns the same group list instance to every caller whose device matches the key, so
    /// callers share it rather than getting a copy. Only the device type, the STM revision, the
    /// NRF major and minor numbers and the STM version go into the key; any other part of the NRF
    /// version is not considered.
    /// </summary>
    private IEnumerable<SettingCollectionGroup> BuildNewOrGetFromCache(IDeviceProperties deviceProperties)
    {
        // Each property is read through .Value, and nothing here checks whether it is set before
        // building the key.
        var deviceConcreteDescriptor = deviceProperties.NRFDeviceType.Value;
        var stmRevision = deviceProperties.STMRevision.Value;
        var nrfVersion = deviceProperties.NRFVersion.Value;
        // The five values are folded into one int key. For example, two devices of the same type
        // with STM revision 3, NRF version 6.4 and the same STM version produce the same key and
        // reuse one built list.
        var jointHash = HashCode.Combine(deviceConcreteDescriptor, stmRevision, nrfVersion.MajorVersion, nrfVersion.MinorVersion, deviceProperties.STMVersion.Value);

        // HashCode.Combine is seeded per process, so a key is only meaningful within one run of
        // the program. Two different property sets whose combined hash happens to match would also
        // share one cached list.
        if (cachedSettings.TryGetValue(jointHash, out var preBuiltSettings))
        {
            return preBuiltSettings;
        }
        
        // Only a miss reaches the full build. The result is stored unchanged, even when it is the
        // shared list for non-configurable devices.
        var builtSettings = BuildSettings(deviceProperties);

        // The indexer write replaces any entry another caller stored between the lookup and this
        // point. This caller still returns the list it built itself.
        cachedSettings[jointHash] = builtSettings;

        return builtSettings;
    }

    private IEnumerable<SettingCollectionGroup> BuildSettings(IDeviceProperties deviceProperties)
    {
        // Devices that are not configurable skip the family dispatch and get the shared
        // settingCollectionGroups list as it stands. Every such device, and every cache entry made
        // for one, then points at that same instance.
        if (!deviceProperties.NRFDeviceType.Value.IsConfigurableDevice())
        {
            return settingCollectionGroups;
        }

        IEnumerable<SettingCollectionGroup> generatedCollection;

        // The checks run top to bottom and the first match wins. A device that satisfies more than
        // one predicate (for example both IglaX-like and Autostart-like) therefore gets the IglaX
        // set. Any configurable device that matches none of the tests falls through to the Igla
        // builder, so the order of these branches decides the settings a device sees.
        if (deviceProperties.IsIglaXLikeDevice())
        {
            generatedCollection = BuildIglaXSettings(deviceProperties);
        }
        else if (deviceProperties.IsAutostartLikeDevice())
        {
            generatedCollection = BuildAutostartSettings(deviceProperties);
        }
        else if (deviceProperties.IsKeylessBlockLikeDevice())
        {
            generatedCollection = BuildKlbSettings(deviceProperties);
        }
        else if (deviceProperties.IsZondLikeDevice())
        {
            generatedCollection = BuildZondSettings(deviceProperties);
        }
        else if (deviceProperties.NRFDeviceType.Value.IsDeviceType(DEVICE_TYPE.DEVICE_TS100))
        {
            generatedCollection = BuildTS100Settings(deviceProperties);
        }
        else
        {
            generatedCollection = BuildIglaSettings(deviceProperties);
        }

        return generatedCollection;
    }

    /// <summary>
    /// TS100 gets two groups, read-only then read-write, with no advanced read-only group and no
    /// version-dependent entries.
    /// </summary>
    private static IEnumerable<SettingCollectionGroup> BuildTS100Settings(IDeviceProperties deviceProperties)
    {
        List<SettingCollectionGroup> result = new();

        SettingCollectionGroup readOnlyGroup = BuildTS100ReadOnlyGroup();
        SettingCollectionGroup readWriteGroup = BuildTS100ReadWriteGroup();

        result.AddRange(new[] { readOnlyGroup, readWriteGroup });

        return result;
    }

    /// <summary>
    /// Autostart devices borrow the Igla advanced read-only group, so their NRF version decides
    /// whether that group includes the NRF version entry.
    /// </summary>
    private static IEnumerable<SettingCollectionGroup> BuildAutostartSettings(IDeviceProperties deviceProperties)
    {
        List<SettingCollectionGroup> result = new();

        SettingCollectionGroup autostartReadOnlyGroup = BuildAutostartReadonlyGroup(deviceProperties);
        SettingCollectionGroup autostartAdvancedReadOnlyGroup = BuildIglaAdvancedReadOnlyGroup(deviceProperties);
        SettingCollectionGroup readWriteGroup = BuildAutostartReadWriteGroup();

        // The returned order is read-only, read-write, advanced, which differs from the order in
        // which the groups were built above.
        result.AddRange(new[] { autostartReadOnlyGroup, readWriteGroup, autostartAdvancedReadOnlyGroup });

        return result;
    }

    /// <summary>
    /// Igla devices get read-only, read-write and advanced read-only groups. The read-only and
    /// advanced groups vary with the NRF version, and the read-write group varies with the device
    /// type.
    /// </summary>
    private IEnumerable<SettingCollectionGroup> BuildIglaSettings(IDeviceProperties deviceProperties)
    {
        List<SettingCollectionGroup> result = new();

        SettingCollectionGroup readOnlyGroup = BuildIglaReadOnlyGroup(deviceProperties);
        SettingCollectionGroup advancedReadOnlyGroup = BuildIglaAdvancedReadOnlyGroup(deviceProperties);
        SettingCollectionGroup readWriteGroup = BuildIglaReadWriteGroup(deviceProperties);

        // As in the other families, the advanced group goes last in the list even though it is
        // built second.
        result.AddRange(new[] { readOnlyGroup, readWriteGroup, advancedReadOnlyGroup });

        return result;
    }

    /// <summary>
    /// IglaX devices get nine groups. Only the read-write group (which receives just the STM
    /// version) and the GSM group (which receives the whole device properties) take device input;
    /// the other seven are built without it.
    /// </summary>
    private IEnumerable<SettingCollectionGroup> BuildIglaXSettings(IDeviceProperties deviceProperties)
    {
        List<SettingCollectionGroup> result = new();

        var stmVersion = deviceProperties.STMVersion.Value;

        SettingCollectionGroup readOnlyGroup = BuildIglaXReadOnlyGroup();
        SettingCollectionGroup readWriteGroup = BuildIglaXReadWriteGroup(stmVersion);
        SettingCollectionGroup immoGroup = BuildIglaXImmoGroup();
        SettingCollectionGroup autostartGroup = BuildIglaXAutostartGroup();
        SettingCollectionGroup comfortFunctionsGroup = BuildIglaXComfortFunctionsGroup();
        SettingCollectionGroup alarmingGroup = BuildIglaXAlarmingGroup();
        SettingCollectionGroup keylessGroup = BuildIglaXKeylessGroup();
        SettingCollectionGroup gsmGroup = BuildIglaXGSMGroup(deviceProperties);
        SettingCollectionGroup advancedReadOnlyGroup = BuildIglaXAdvancedReadOnlyGroup();

        // The list order here is fixed and differs from the build order above: comfort functions
        // come before the immobiliser group, and alarming before autostart.
        result.AddRange(new[]
        {
            readOnlyGroup,
            readWriteGroup,
            comfortFunctionsGroup,
            immoGroup,
            alarmingGroup,
            autostartGroup,
            keylessGroup,
            gsmGroup,
            advancedReadOnlyGroup
        });

        return result;
    }

    /// <summary>
    /// Klb devices pass their NRF device type and NRF version to the read-write group, which uses
    /// them to decide whether the HID mode entry is present and how it is forced.
    /// </summary>
    private static IEnumerable<SettingCollectionGroup> BuildKlbSettings(IDeviceProperties deviceProperties)
    {
        List<SettingCollectionGroup> result = new();

        SettingCollectionGroup readOnlyGroup = BuildKlbReadonlyGroup();
        SettingCollectionGroup readWriteGroup = BuildKlbReadWriteGroup(deviceProperties.NRFDeviceType.Value, deviceProperties.NRFVersion.Value);
        SettingCollectionGroup advancedReadOnlyGroup = BuildIglaAdvancedReadOnlyGroup(deviceProperties);

        result.AddRange(new[] { readOnlyGroup, readWriteGroup, advancedReadOnlyGroup });

        return result;
    }

    /// <summary>
    /// Five fixed entries with no version checks. The tab title is handed to ObserveI18n as a
    /// lambda over the IglaSettings resource property, not as resolved text.
    /// </summary>
    private static SettingCollectionGroup BuildKlbReadonlyGroup()
    {
        return new SettingCollectionGroup(
            CurrentCultureInfo.ObserveI18n(() => IglaSettings.ReadOnlySettingsTabName),
            GenericReadOnly,
            false,
            new[]
            {
                KlbSoftVersionSidecar,
                KlbSoftVersionStrStmSidecar,
                KlbSoftVersionStrNrfSidecar,
                KlbSwinfDescNameSidecar,
                KlbServiceModeSidecar
            });
    }

    /// <summary>
    /// The ForceMode choice depends only on the NRF version compared with
    /// NRFVersion74ForHIDModeWorkaround. A version less than or equal to that constant yields
    /// ForceMode.Enabled, and any later version yields ForceMode.None.
    /// </summary>
    private static SettingCollectionGroup BuildKlbReadWriteGroup(DeviceTypeIdentity deviceTypeIdentity, FirmwareNumericVersion numericVersion)
    {
        ForceMode forceModeTag = numericVersion.LessOrEqualsTo(NRFVersion74ForHIDModeWorkaround)
            ? ForceMode.Enabled
            : ForceMode.None;

        // A List is used instead of an array so the HID mode entry below can be appended after the
        // five fixed entries.
        var readWriteSidecars =
            new List<ISettingSidecar>
            {
                KlbAuthSidecar,
                KlbExtPinAuthSidecar,
                KlbOutLockInvertSidecar,
                KlbHbCtlSidecar,
                KlbPAddSidecar
            };

        // Only keyless-block family descriptors get the HID mode entry, and it goes last. Unlike
        // the static sidecars, it is constructed anew on every build, so each cached Klb list
        // holds its own instance. The entry reads and writes the firmware-server parameter
        // PARAM_ID_DEVICE_HID_MODE as a uint8 chosen from the hidMode items, and it carries the
        // forceModeTag computed above.
        if (deviceTypeIdentity.IsKeylessBlockFamilyDescriptor())
        {
            readWriteSidecars.Add(
                new DefaultSettingSidecar(
                    CurrentCultureInfo.ObserveI18n(() => IglaSettings.HIDModeText),
                    SettingUniqueName.KlbHIDMode,
                    new DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE.FIRMWARE_SERVER, PARAM_ID_TYPE.PARAM_ID_DEVICE_HID_MODE),
                    new ListItemUint8SettingDetails(hidMode),
                    forceModeTag,
                    SettingTags.None));
        }

        SettingCollectionGroup result = new SettingCollectionGroup(
            CurrentCultureInfo.ObserveI18n(() => IglaSettings.ReadWriteSettingsTabName),
            GenericReadWrite,
            false,
            readWriteSidecars);

        return result;
    }

    /// <summary>
    /// Zond uses the same three-group shape as Klb, with the Igla advanced read-only group placed
    /// last.
    /// </summary>
    private static IEnumerable<SettingCollectionGroup> BuildZondSettings(IDeviceProperties deviceProperties)
    {
        List<SettingCollectionGroup> result = new();

        SettingCollectionGroup readOnlyGroup = BuildZondReadonlyGroup();
        SettingCollectionGroup readWriteGroup = BuildZondReadWriteGroup();
        SettingCollectionGroup advancedReadOnlyGroup = BuildIglaAdvancedReadOnlyGroup(deviceProperties);

        result.AddRange(new[] { readOnlyGroup, readWriteGroup, advancedReadOnlyGroup });

        return result;
    }

    private static SettingCollectionGroup BuildZondReadonlyGroup()
    {
        return new SettingCollectionGroup(
            CurrentCultureInfo.ObserveI18n(() => IglaSettings.ReadOnlySettingsTabName),
            GenericReadOnly,
            false,
            new[]
            {
                ZondSoftVersionSidecar,
                ZondSoftVersionStrStmSidecar,
                ZondSoftVersionStrNrfSidecar,
                ZondSwinfDescNameSidecar,
                ZondServiceModeSidecar
            });
    }

    /// <summary>
    /// The Zond read-write group holds a single entry, the output lock inversion sidecar.
    /// </summary>
    private static SettingCollectionGroup BuildZondReadWriteGroup()
    {
        var readWriteSidecars =
            new List<ISettingSidecar>
            {
                ZondOutLockInvertSidecar
            };

        SettingCollectionGroup result = new SettingCollectionGroup(
            CurrentCultureInfo.ObserveI18n(() => IglaSettings.ReadWriteSettingsTabName),
            GenericReadWrite,
            false,
            readWriteSidecars);
        return result;
    }

    /// <summary>
    /// The NRF string entry depends on two separate tests of the NRF version parts.
    /// </summary>
    private static SettingCollectionGroup BuildAutostartReadonlyGroup(IDeviceProperties deviceProperties)
    {
        var nrfVersion = deviceProperties.NRFVersion.Value;
        var nrfMoreSix = nrfVersion.MajorVersion > 6;
        var nrfMoreOne = nrfVersion.MinorVersion > 1;

        // Both parts must pass on their own. Version 7.2 gives true; 7.0 gives false because its
        // minor 0 is not above 1; and 6.5 gives false because its major 6 is not above 6.
        var isVersionMoreThan6_2 = nrfMoreSix && nrfMoreOne;

        List<ISettingSidecar> readOnlySidecars = new()
        {
            AutostartSoftVersionSidecar,
            AutostartSoftVersionStrStmSidecar
        };

        // When the NRF string entry is added, it sits between the STM string and the description
        // name, so the later entries move down one position.
        if (isVersionMoreThan6_2)
        {
            readOnlySidecars.Add(AutostartSoftVersionStrNrfSidecar);
        }

        readOnlySidecars.Add(AutostartSwinfDescNameSidecar);

        readOnlySidecars.Add(AutostartServiceModeSidecar);

        SettingCollectionGroup result = new SettingCollectionGroup(
            CurrentCultureInfo.ObserveI18n(() => IglaSettings.ReadOnlySettingsTabName),
            GenericReadOnly,
            false,
            readOnlySidecars);

        return result;
    }

    /// <summary>
    /// Nine fixed read-write entries with no version or device-type checks.
    /// </summary>
    private static SettingCollectionGroup BuildAutostartReadWriteGroup()
    {
        return new SettingCollectionGroup(
            CurrentCultureInfo.ObserveI18n(() => IglaSettings.ReadWriteSettingsTabName),
            GenericReadWrite,
            false,
            new[]
            {
                AutostartIndicationByAutostartSidecar,
                AutostartAutostartControlSlaveSidecar,
                AutostartAutostartControlExternalPinSidecar,
                AutostartComfortSidecar,
                AutostartGearboxIsManualSidecar,
                AutostartPAddSidecar,
                AutostartRadioDefaultOffSidecar,
                AutostartTagOnAutostartBreakSidecar,
                AutostartAzMethodSidecar
            });
    }

    /// <summary>
    /// The two software version entries always come first, and the NRF string entry follows only
    /// when the NRF version is valid.
    /// </summary>
    private static SettingCollectionGroup BuildIglaReadOnlyGroup(IDeviceProperties deviceProperties)
    {
        List<ISettingSidecar> readOnlySidecars = new()
        {
            IglaSoftVersionSidecar,
            IglaSoftVersionStrStmSidecar
        };

        // The test compares the whole NRF version with FirmwareNumericVersion.InvalidVersion. Any
        // other value, whatever its parts, adds the NRF string entry.
        bool nrfNotEqZero = deviceProperties.NRFVersion.Value != FirmwareNumericVersion.InvalidVersion;

        if (nrfNotEqZero)
        {
            readOnlySidecars.Add(IglaSoftVersionStrNrfSidecar);
        }

        readOnlySidecars.Add(IglaSwinfDescNameSidecar);

        readOnlySidecars.Add(IglaServiceModeSidecar);

        SettingCollectionGroup result = new SettingCollectionGroup(
            CurrentCultureInfo.ObserveI18n(() => IglaSettings.ReadOnlySettingsTabName),
            GenericReadOnly,
            false,
            readOnlySidecars);

        return result;
    }

    /// <summary>
    /// Shared advanced group used by the Igla, Autostart, Klb and Zond builders. It is the only
    /// group in this class built with true as the third constructor argument, where every other
    /// group here passes false.
    /// </summary>
    private static SettingCollectionGroup BuildIglaAdvancedReadOnlyGroup(IDeviceProperties deviceProperties)
    {
        var readOnlyAdvancedSidecars = new List<ISettingSidecar>()
        {
            IglaVersionSidecar,
            IglaSwinfPreambleSidecar,
            IglaSwinfRevisionSidecar,
            IglaSwinfMemorySizeSidecar,
            IglaFlasherVersionSidecar
        };

        bool nrfNotEqZero = deviceProperties.NRFVersion.Value != FirmwareNumericVersion.InvalidVersion;

        // The same InvalidVersion test as in the read-only group decides whether the NRF version
        // entry appears. When it is left out, the device-type, flags and later entries each sit
        // one place earlier.
        if (nrfNotEqZero)
        {
            readOnlyAdvancedSidecars.Add(IglaNrfVersionSidecar);
        }

        readOnlyAdvancedSidecars.Add(IglaDevTypeSidecar);
        readOnlyAdvancedSidecars.Add(IglaFlagsSidecar);
        readOnlyAdvancedSidecars.Add(IglaSwinfDescIdSidecar);
        readOnlyAdvancedSidecars.Add(IglaSwinfFlagIOnSidecar);
        readOnlyAdvancedSidecars.Add(IglaSwinFlagServiceModeExitSidecar);

        SettingCollectionGroup result = new SettingCollectionGroup(
            CurrentCultureInfo.ObserveI18n(() => IglaSettings.AdvancedReadOnlySettingsTitle),
            GenericAdvancedReadOnly,
            true,
            readOnlyAdvancedSidecars);

        return result;
    }

    /// <summary>
    /// The generic read-write sidecars come first, and the slave-family sidecars are appended after
    /// them, so slave devices see a superset in that order.
    /// </summary>
    private SettingCollectionGroup BuildIglaReadWriteGroup(IDeviceProperties deviceProperties)
    {
        DeviceTypeIdentity concreteDeviceType = deviceProperties.NRFDeviceType.Value;

        var result = new List<ISettingSidecar>();

        var readWriteGenericSidecars = BuildIglaReadWriteGenericSidecars(deviceProperties);
        result.AddRange(readWriteGenericSidecars);

        // Family membership is judged on the NRF device type. Devices outside the slave family get
        // only the generic entries.
        if (concreteDeviceType.IsIglaSlaveFamilyDescriptor())
        {
            var readWriteSlaveSidecars = BuildIglaSlaveReadWriteSidecars(deviceProperties);
            result.AddRange(readWriteSlaveSidecars);
        }

        SettingCollectionGroup collectionGroup = new SettingCollectionGroup(
            CurrentCultureInfo.ObserveI18n(() => IglaSettings.ReadWriteSettingsTabName),
            GenericReadWrite,
            false,
            result);
        return collectionGroup;
    }
}
