/*
 * Static readonly option lists pair each raw setting value (a byte, ushort or uint) with a display
 * title, and they are built once when the SettingsFactory type is first initialized. Most titles
 * come from resource properties on AppBase.IglaSettings. Each title is passed to
 * CultureService.CurrentCultureInfo.ObserveI18n or ObserveFormattableI18n as a lambda, not as a
 * finished string. Some lists are written out entry by entry from device enum members. Others are
 * generated with Enumerable.Range and a formatted label, or come from extension methods called on
 * a new empty list. Because the fields are static, all SettingsFactory instances share them, and
 * CultureService and AppBase must be usable when the type initializer runs.
 */
using DORNEVAN.I18N;
using DORNEVAN.Common.Text;

using IglaLib;

using System.Collections.Generic;
using System.Linq;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
    public partial class SettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// Starts empty and, being static, is one list shared by every SettingsFactory instance.
        /// The readonly modifier fixes only the reference, so the list's contents can still be
        /// added to or cleared, and anything added is seen by all instances.
        /// </summary>
        private static readonly List<SettingCollectionGroup> settingCollectionGroups = new();

        /// <summary>
        /// A fixed firmware version value of 7.4.0, built once from its major, minor and patch
        /// parts and shared by all instances.
        /// </summary>
        private static readonly FirmwareNumericVersion NRFVersion74ForHIDModeWorkaround = new(7, 4, 0);

        /// <summary>
        /// Offers only the values 1 and 2, each with a localized title, so 0 or any other byte has
        /// no matching entry in this list.
        /// </summary>
        private static readonly IReadOnlyList<ITextAndValueObject<byte>> hidMode = new List<ITextAndValueObject<byte>>
        {
            new TextAndValueObject<byte>(1, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HidModeSecond)),
            new TextAndValueObject<byte>(2, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HidModeClassic))
        };

        /// <summary>
        /// Unlabelled byte choices. C# has no octal literals, so the leading zeros change nothing:
        /// 0180 is decimal 180. The list is 0 followed by 180 to 240 in steps of 6, which makes
        /// twelve entries.
        /// </summary>
        private static readonly IReadOnlyList<ITextAndValueObject<byte>> gyroShockLevel1 = new List<ITextAndValueObject<byte>>
        {
            new TextAndValueObject<byte>(0000),
            new TextAndValueObject<byte>(0180),
            new TextAndValueObject<byte>(0186),
            new TextAndValueObject<byte>(0192),
            new TextAndValueObject<byte>(0198),
            new TextAndValueObject<byte>(0204),
            new TextAndValueObject<byte>(0210),
            new TextAndValueObject<byte>(0216),
            new TextAndValueObject<byte>(0222),
            new TextAndValueObject<byte>(0228),
            new TextAndValueObject<byte>(0234),
            new TextAndValueObject<byte>(0240)
        };

        /// <summary>
        /// Built the same way as gyroShockLevel1 but with a different scale: 0 followed by 140 to
        /// 240 in steps of 10, which also makes twelve entries. Both lists share the upper bound
        /// 240 but have different lower steps.
        /// </summary>
        private static readonly IReadOnlyList<ITextAndValueObject<byte>> gyroShockLevel2 = new List<ITextAndValueObject<byte>>
        {
            new TextAndValueObject<byte>(0000),
            new TextAndValueObject<byte>(0140),
            new TextAndValueObject<byte>(0150),
            new TextAndValueObject<byte>(0160),
            new TextAndValueObject<byte>(0170),
            new TextAndValueObject<byte>(0180),
            new TextAndValueObject<byte>(0190),
            new TextAndValueObject<byte>(0200),
            new TextAndValueObject<byte>(0210),
            new TextAndValueObject<byte>(0220),
            new TextAndValueObject<byte>(0230),
            new TextAndValueObject<byte>(0240)
        };

        /// <summary>
        /// A two-entry list mapping byte 0 and byte 1 to localized titles, so only those two stored
        /// values have a label here.
        /// </summary>
        private static readonly IReadOnlyList<ITextAndValueObject<byte>> Flag15MinOutValues = new List<ITextAndValueObject<byte>>
        {
            new TextAndValueObject<byte>(0000, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SwinfFlag3minTitle)),
            new TextAndValueObject<byte>(0001, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.SwinfFlag15minTitle))
        };

        /// <summary>
        /// The four-entry authentication mode list, including AM_SLAVE. The title lambdas reference
        /// resource properties by their names as they stand, such as AuthModeMutliTitle.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>> IglaxAuthModeValues = new List<TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_MULTI, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeMutliTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_STEP, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeStepTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_DOUBLE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeDoubleTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_SLAVE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeSlaveTitle))
        };

        /// <summary>
        /// Holds the same first three modes as IglaxAuthModeValues but leaves out AM_SLAVE. These
        /// entries are separate objects, so editing one list's entries does not affect the other
        /// lists.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>> IglaAuthModeValues = new List<TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_MULTI, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeMutliTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_STEP, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeStepTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_DOUBLE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeDoubleTitle))
        };

        /// <summary>
        /// Holds the same four entries, in the same order, as IglaxAuthModeValues. It is kept as a
        /// separate list, so either one can be changed without touching the other.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>> IglaSlaveAuthModeValues = new List<TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_MULTI, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeMutliTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_STEP, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeStepTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_DOUBLE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeDoubleTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AUTH_MODE_TYPE>(Author.GlobalConf.AUTH_MODE_TYPE.AM_SLAVE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AuthModeSlaveTitle))
        };

        /// <summary>
        /// Three service mode choices, in the order off, on, fix, each tied to its enum member and
        /// a localized title.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.SERVICE_MODE_TYPE>> ServiceModeValues = new List<TextAndValueObject<byte, Author.GlobalConf.SERVICE_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.SERVICE_MODE_TYPE>(Author.GlobalConf.SERVICE_MODE_TYPE.SM_OFF, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeOff)),
            new TextAndValueObject<byte, Author.GlobalConf.SERVICE_MODE_TYPE>(Author.GlobalConf.SERVICE_MODE_TYPE.SM_ON, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeOn)),
            new TextAndValueObject<byte, Author.GlobalConf.SERVICE_MODE_TYPE>(Author.GlobalConf.SERVICE_MODE_TYPE.SM_FIX, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeFix))
        };

        /// <summary>
        /// Four anti-hijack mode choices. AJM_AUTO is listed first and paired with the resource
        /// property named AntiHiJackModeDefaultTitle.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AHJ_MODE_TYPE>> AhjModeValues = new List<TextAndValueObject<byte, Author.GlobalConf.AHJ_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.AHJ_MODE_TYPE>(Author.GlobalConf.AHJ_MODE_TYPE.AJM_AUTO, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AntiHiJackModeDefaultTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AHJ_MODE_TYPE>(Author.GlobalConf.AHJ_MODE_TYPE.AJM_ON, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AntiHiJackModeOnTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AHJ_MODE_TYPE>(Author.GlobalConf.AHJ_MODE_TYPE.AJM_OFF, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AntiHiJackModeOffTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AHJ_MODE_TYPE>(Author.GlobalConf.AHJ_MODE_TYPE.AJM_SUPER, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AntiHiJackModeSuperTitle))
        };

        /// <summary>
        /// Enumerable.Range(0, 101) yields 0 through 100 inclusive, so this list has 101 unlabelled
        /// byte entries. Every value fits in a byte, so the cast never wraps.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte>> GyroSlopeLevels = Enumerable.Range(0, 101).Select(e => new TextAndValueObject<byte>((byte)e)).ToList();

        /// <summary>
        /// Four door lock mode choices. DLM_NONE comes first and uses the title resource named
        /// DoorLockModeNotSetTitle.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.DOOR_LOCK_MODE_TYPE>> DoorLockModeValues = new List<TextAndValueObject<byte, Author.GlobalConf.DOOR_LOCK_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.DOOR_LOCK_MODE_TYPE>(Author.GlobalConf.DOOR_LOCK_MODE_TYPE.DLM_NONE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DoorLockModeNotSetTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.DOOR_LOCK_MODE_TYPE>(Author.GlobalConf.DOOR_LOCK_MODE_TYPE.DLM_CAN, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DoorLockModeCanTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.DOOR_LOCK_MODE_TYPE>(Author.GlobalConf.DOOR_LOCK_MODE_TYPE.DLM_DISCRETE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DoorLockModeDiscrTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.DOOR_LOCK_MODE_TYPE>(Author.GlobalConf.DOOR_LOCK_MODE_TYPE.DLM_ALTERNATE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.DoorLockModeAlternateTitle))
        };

        /// <summary>
        /// Enumerable.Range(0, 61) yields 0 through 60, so there are 61 entries. Each stored value
        /// equals the number shown in its label. The formatter joins the number and the localized
        /// seconds word with a space, so for e = 30 the value is 30 and the label is "30 " followed
        /// by SecondsValueDescTitle. Each lambda captures its own e from Select, so every label
        /// keeps its own number.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<ushort>> TrackTOutValues = Enumerable.Range(0, 61)
            .Select(e => new TextAndValueObject<ushort>((ushort)e, CultureService.CurrentCultureInfo
                .ObserveFormattableI18n(() => AppBase.IglaSettings.SecondsValueDescTitle,
                    s => ZeroString.Format("{0} {1}", e, s)))).ToList();

        /// <summary>
        /// Range(0, 1441) yields 0 through 1440, so there are 1441 entries. The stored value is 60
        /// times the number shown, and the label uses the minutes title. For e = 1440 the value is
        /// 86400 and the label is "1440 " followed by MinutesValueDescTitle. The multiplication
        /// happens in int before the cast, and the largest result, 86400, fits easily in uint.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<uint>> BeaconTOutValues = Enumerable.Range(0, 1441)
            .Select(e => new TextAndValueObject<uint>((uint)(e * 60), CultureService.CurrentCultureInfo
                .ObserveFormattableI18n(() => AppBase.IglaSettings.MinutesValueDescTitle,
                    s => ZeroString.Format("{0} {1}", e, s)))).ToList();

        /// <summary>
        /// The contents and labels come entirely from
        /// AutostartTimingsExtensions.CreateTimeToAutostart; this field only keeps the list that
        /// call returns.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<uint>> AutostartTimeValues = AutostartTimingsExtensions.CreateTimeToAutostart();

        /// <summary>
        /// Range(80, 51) yields 80 through 130. Each value is stored unchanged, but the label
        /// divides by 10 with one decimal place and appends the volts title with no space. For
        /// example, 125 is stored as 125 and shown as "12.5" followed by the title. The
        /// interpolated format uses the current culture, so the decimal separator may be a comma.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<ushort>> AutostartUMinValues = Enumerable.Range(80, 51)
            .Select(e => new TextAndValueObject<ushort>((ushort)e, CultureService.CurrentCultureInfo
                .ObserveFormattableI18n(() => AppBase.IglaSettings.VoltsValueDescTitle,
                    s => $"{e / 10f:F1}{s}"))).ToList();

        /// <summary>
        /// The entries come from the AddSlaveTagDetectionTOutModes extension method called on a new
        /// empty list, and the field keeps whatever that call returns.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<uint>> SlaveTimeoutForTagValues = new List<TextAndValueObject<uint>>().AddSlaveTagDetectionTOutModes();

        /// <summary>
        /// Four autostart control modes, each enum member paired with its localized title: ACM_AHO,
        /// ACM_AJP, ACM_ARM and ACM_ASMP, in that order.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AZ_CTL_MODE>> AutostartCtlModes = new List<TextAndValueObject<byte, Author.GlobalConf.AZ_CTL_MODE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.AZ_CTL_MODE>(Author.GlobalConf.AZ_CTL_MODE.ACM_AHO, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartCtlModeMotorTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AZ_CTL_MODE>(Author.GlobalConf.AZ_CTL_MODE.ACM_AJP, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartCtlModePreheaterTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AZ_CTL_MODE>(Author.GlobalConf.AZ_CTL_MODE.ACM_ARM, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartCtlModeExtKeyTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AZ_CTL_MODE>(Author.GlobalConf.AZ_CTL_MODE.ACM_ASMP, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartCtlModeStdTitle))
        };

        /// <summary>
        /// Only two autostart method choices, AMT_AUTO and AMT_USER, each with its own localized
        /// title.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AZ_METHOD_TYPE>> AzMethodCtlModes = new List<TextAndValueObject<byte, Author.GlobalConf.AZ_METHOD_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.AZ_METHOD_TYPE>(Author.GlobalConf.AZ_METHOD_TYPE.AMT_AUTO, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AzMethodAnalogAndStarterTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AZ_METHOD_TYPE>(Author.GlobalConf.AZ_METHOD_TYPE.AMT_USER, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AzMethodBrakeAnStartStopButtonTitle))
        };

        /// <summary>
        /// Three choices in the order AVB_ON_ALWAYS, AVB_ON_ONLY_IN_AHJ and AVB_OFF, each matched
        /// to the title resource of similar name.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AVB_MODE_TYPE>> AvbMethodModes = new List<TextAndValueObject<byte, Author.GlobalConf.AVB_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.AVB_MODE_TYPE>(Author.GlobalConf.AVB_MODE_TYPE.AVB_ON_ALWAYS, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AvbModeOnAlwaysTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AVB_MODE_TYPE>(Author.GlobalConf.AVB_MODE_TYPE.AVB_ON_ONLY_IN_AHJ, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AvbModeOnOnlyInAhjTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.AVB_MODE_TYPE>(Author.GlobalConf.AVB_MODE_TYPE.AVB_OFF, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AvbModeOffTitle))
        };

        /// <summary>
        /// Three control mode choices, CAN, discrete and alternate. The alternate entry uses the
        /// resource named HbCtlModeAlternativeTitle.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.HB_CTL_MODE_TYPE>> HbCtlModes = new List<TextAndValueObject<byte, Author.GlobalConf.HB_CTL_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.HB_CTL_MODE_TYPE>(Author.GlobalConf.HB_CTL_MODE_TYPE.HCM_CAN, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HbCtlModeCanTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.HB_CTL_MODE_TYPE>(Author.GlobalConf.HB_CTL_MODE_TYPE.HCM_DISCRETE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HbCtlModeDiscrTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.HB_CTL_MODE_TYPE>(Author.GlobalConf.HB_CTL_MODE_TYPE.HCM_ALTERNATE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HbCtlModeAlternativeTitle))
        };

        /// <summary>
        /// Declared as the interface type ITextAndValueObject&lt;byte&gt; but filled with
        /// two-parameter TextAndValueObject entries, so that type must implement the interface.
        /// PTT_TRIGGER is listed first here, while IglaxAutostartNeutralUserEndModes uses the same
        /// enum with PTT_USER_END first.
        /// </summary>
        private static readonly IReadOnlyList<ITextAndValueObject<byte>> AnalogSirenOnModes = new List<ITextAndValueObject<byte>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.PARAM_TRIGGER_TYPE>(Author.GlobalConf.PARAM_TRIGGER_TYPE.PTT_TRIGGER, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AnalogSirenOnOrangeAsSignalTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.PARAM_TRIGGER_TYPE>(Author.GlobalConf.PARAM_TRIGGER_TYPE.PTT_USER_END, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AnalogSirenOnOrangeAsAuthTitle))
        };

        /// <summary>
        /// Three authentication choices, KAM_AS_AUTH, KAM_AS_RF and KAM_AS_SLAVE, with no entry for
        /// KAM_AS_NONE.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>> KlbAuthModes = new List<TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>(Author.GlobalConf.KLB_AUTH_MODE_TYPE.KAM_AS_AUTH, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.KlbAuthModeMultiTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>(Author.GlobalConf.KLB_AUTH_MODE_TYPE.KAM_AS_RF, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.KlbAuthModeRFTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>(Author.GlobalConf.KLB_AUTH_MODE_TYPE.KAM_AS_SLAVE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.KlbAuthModeSlaveTitle))
        };

        /// <summary>
        /// Holds the same three entries as KlbAuthModes, in the same order, but adds KAM_AS_NONE at
        /// the front with the off title, giving four choices.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>> IglaxKlbAuthModes = new List<TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>(Author.GlobalConf.KLB_AUTH_MODE_TYPE.KAM_AS_NONE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.KlbAuthModeOffTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>(Author.GlobalConf.KLB_AUTH_MODE_TYPE.KAM_AS_AUTH, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.KlbAuthModeMultiTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>(Author.GlobalConf.KLB_AUTH_MODE_TYPE.KAM_AS_RF, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.KlbAuthModeRFTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.KLB_AUTH_MODE_TYPE>(Author.GlobalConf.KLB_AUTH_MODE_TYPE.KAM_AS_SLAVE, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.KlbAuthModeSlaveTitle))
        };

        /// <summary>
        /// Filled by the AddServiceModeAutoExitModes extension method on a new empty ushort list;
        /// the field keeps whatever that call returns.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<ushort>> IglaxServiceAutoExitModes = new List<TextAndValueObject<ushort>>().AddServiceModeAutoExitModes();

        /// <summary>
        /// Two PARAM_TRIGGER_TYPE choices, with PTT_USER_END first and PTT_TRIGGER second. This is
        /// the reverse of the order in AnalogSirenOnModes, and here the titles describe the last
        /// door and the slave device.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.PARAM_TRIGGER_TYPE>> IglaxAutostartNeutralUserEndModes = new List<TextAndValueObject<byte, Author.GlobalConf.PARAM_TRIGGER_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.PARAM_TRIGGER_TYPE>(Author.GlobalConf.PARAM_TRIGGER_TYPE.PTT_USER_END, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartNeutralUserEndByLastDoorTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.PARAM_TRIGGER_TYPE>(Author.GlobalConf.PARAM_TRIGGER_TYPE.PTT_TRIGGER, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AutostartNeutralUserEndBySlaveTitle))           
        };

        /// <summary>
        /// Four headlight source choices, HS_SMART, HS_CAR_LIGHT, HS_MON_BUS and HS_DISCR, each
        /// with its own localized title.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.HL_SOURCE_TYPE>> IglaxHlSourceModes = new List<TextAndValueObject<byte, Author.GlobalConf.HL_SOURCE_TYPE>>
        {
            new TextAndValueObject<byte, Author.GlobalConf.HL_SOURCE_TYPE>(Author.GlobalConf.HL_SOURCE_TYPE.HS_SMART, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HlSourceSmartTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.HL_SOURCE_TYPE>(Author.GlobalConf.HL_SOURCE_TYPE.HS_CAR_LIGHT, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HlSourceCarStsTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.HL_SOURCE_TYPE>(Author.GlobalConf.HL_SOURCE_TYPE.HS_MON_BUS, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HlSourceMzkTitle)),
            new TextAndValueObject<byte, Author.GlobalConf.HL_SOURCE_TYPE>(Author.GlobalConf.HL_SOURCE_TYPE.HS_DISCR, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.HlSourceDiscrTitle))
        };

        /// <summary>
        /// Range(1, 255) yields 1 through 255, which is 255 unlabelled entries. It covers every
        /// byte value except 0, and the top value 255 still fits in a byte without wrapping.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte>> IglaxDescrConfigModes = Enumerable.Range(1, 255).Select(e => new TextAndValueObject<byte>((byte)e)).ToList();

        /// <summary>
        /// An array rather than a List, which still works as IReadOnlyList. Target-typed new takes
        /// its type from the array element type. The two entries map AEB_LOGIC_NC and AEB_LOGIC_NO
        /// to their titles.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AEB_LOGIC_TYPE>> IglaAebLogicType = new TextAndValueObject<byte, Author.GlobalConf.AEB_LOGIC_TYPE>[]
        {
            new (Author.GlobalConf.AEB_LOGIC_TYPE.AEB_LOGIC_NC, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AebLogicTypeNcTitle)),
            new (Author.GlobalConf.AEB_LOGIC_TYPE.AEB_LOGIC_NO, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AebLogicTypeNoTitle))
        };

        /// <summary>
        /// The entries come from SirenBeepTimeoutExtensions.CreateSirenBeepTimeout, and this field
        /// keeps the ushort list that call returns.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<ushort>> IglaxSirenBeepTimeout = SirenBeepTimeoutExtensions.CreateSirenBeepTimeout();

        /// <summary>
        /// Two stop mode choices, ASM_SMART and ASM_DEFAULT_OUT. ASM_SMART is labelled with the
        /// title resource named AzStopByTagTitle.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AZ_STOP_MODE>> IglaxAzStopModes = new TextAndValueObject<byte, Author.GlobalConf.AZ_STOP_MODE>[]
        {
            new (Author.GlobalConf.AZ_STOP_MODE.ASM_SMART, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AzStopByTagTitle)),
            new (Author.GlobalConf.AZ_STOP_MODE.ASM_DEFAULT_OUT, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AzStopDefaultTitle))
        };

        /// <summary>
        /// Two engine type choices, diesel and petrol, in that order, each with a localized title.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.AZ_ENGINE_TYPE>> IglaxAzEngineTypes = new TextAndValueObject<byte, Author.GlobalConf.AZ_ENGINE_TYPE>[]
        {
            new (Author.GlobalConf.AZ_ENGINE_TYPE.AET_DIESEL, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AzEngineTypeDieselTitle)),
            new (Author.GlobalConf.AZ_ENGINE_TYPE.AET_PETROL, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.AzEngineTypePetrolTitle))
        };

        /// <summary>
        /// Byte values 0 through 3 mapped to the off, min, middle and max titles, in rising order.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte>> Ts100BuzzerVolumeValues = new TextAndValueObject<byte>[]
        {
            new (0, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BuzzerVolumeOffTitle)),
            new (1, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BuzzerVolumeMinTitle)),
            new (2, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BuzzerVolumeMiddleTitle)),
            new (3, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BuzzerVolumeMaxTitle))
        };

        /// <summary>
        /// Three buzzer trigger choices: BTT_LO, BTT_HI and the combined BTT_HILO, each with its
        /// own localized title.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.BUZZ_TRG_TYPE>> Ts100BuzzerTriggerValues = new TextAndValueObject<byte, Author.GlobalConf.BUZZ_TRG_TYPE>[]
        {
            new (Author.GlobalConf.BUZZ_TRG_TYPE.BTT_LO, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BuzzerTriggerLoTitle)),
            new (Author.GlobalConf.BUZZ_TRG_TYPE.BTT_HI, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BuzzerTriggerHiTitle)),
            new (Author.GlobalConf.BUZZ_TRG_TYPE.BTT_HILO, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.BuzzerTriggerHiLoTitle))
        };

        /// <summary>
        /// Filled by the AddTimeToSleep extension method on a new empty uint list; the field keeps
        /// whatever that call returns.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<uint>> Ts100TimeToSleep = new List<TextAndValueObject<uint>>()
                .AddTimeToSleep();

        /// <summary>
        /// Three screen rotation choices, left hand, right hand and auto. The titles come from
        /// resources whose names start with LeftHandFeature.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<byte, Author.GlobalConf.SCREEN_ROTATE_TYPE>> Ts100ScreenRotateValues = new TextAndValueObject<byte, Author.GlobalConf.SCREEN_ROTATE_TYPE>[]
        {
            new (Author.GlobalConf.SCREEN_ROTATE_TYPE.SR_HAND_LEFT, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LeftHandFeatureRotateLeftTitle)),
            new (Author.GlobalConf.SCREEN_ROTATE_TYPE.SR_HAND_RIGHT, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LeftHandFeatureRotateRightTitle)),
            new (Author.GlobalConf.SCREEN_ROTATE_TYPE.SR_AUTO, CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LeftHandFeatureAutoRotateTitle))
        };

        /// <summary>
        /// Filled by the AddFlashlightOperatingAfterPush extension method on a new empty uint list,
        /// and kept as returned.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<uint>> Ts100FlashlightOperatingAfterPushValues = new List<TextAndValueObject<uint>>()
                .AddFlashlightOperatingAfterPush();

        /// <summary>
        /// Built the same way as the push list, but through the separate
        /// AddFlashlightOperationAfterTapping extension method, so the two lists can differ.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<uint>> Ts100FlashlightOperatingAfterTappingValues = new List<TextAndValueObject<uint>>()
                .AddFlashlightOperationAfterTapping();

        /// <summary>
        /// Filled by the AddAutoShutdownDelay extension method on a new empty uint list; as with
        /// the other extension-built lists, the field keeps the returned list.
        /// </summary>
        private static readonly IReadOnlyList<TextAndValueObject<uint>> Ts100AutoShutdownDelayValues = new List<TextAndValueObject<uint>>()
                .AddAutoShutdownDelay();
    }
}
