/*
 * Answers capability questions about a DeviceTypeIdentity by matching its DeviceType against fixed
 * sets of DEVICE values. For the feature checks, it also compares the main (stm) and radio (nrf)
 * firmware versions passed in. The first group of predicates defines device families and
 * platforms, and the feature methods below combine them as ordered chains of early returns, so the
 * first check that matches decides the result. Families overlap (IGLA_M, for example, is both
 * legacy and IGLA_M family), so reordering checks can change answers. Nothing is cached or shared,
 * and each call recomputes from its arguments.
 */
using System;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

/// <summary>
/// Stateless extension predicates that read only self.DeviceType and the version arguments. Adding
/// a DEVICE value means deciding, method by method, whether it joins a list or falls to the default
/// branch.
/// </summary>
public static class DeviceTypeIdentityExtensions
{
    #region XFS특성들    

    /// <summary>
    /// Platform X types that take firmware as a file system image. Together with the flash-memory
    /// set below it forms exactly the eight types of IsPlatformXDevice, with no type in both sets.
    /// </summary>
    public static bool IsPlatformXFileSystemFlashingSupported(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.IGLA_X => true,
        DEVICE.IGLA_X2_1 => true,
        DEVICE.IGLA_X2_2 => true,
        _ => false
    };

    /// <summary>
    /// These are the same five types that IsFDPlatformFamilyDevice matches, so a new FD platform
    /// type would normally appear in both.
    /// </summary>
    public static bool IsPlatformXFlashMemoryFlashingSupported(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.IGLA_X_ALARM => true,
        DEVICE.IGLA_X2_ALARM_1 => true,
        DEVICE.IGLA_X2_S1_RPP_1 => true,
        DEVICE.IGLA_X2_S1_RPP_2 => true,
        DEVICE.AUTOSTART_FD4G => true,
        _ => false
    };

    /// <summary>
    /// Returns true for the same three types as IsDeviceNRFOnly. PELVITIX_X_NRF is tested in the
    /// default branch rather than as a case, with the same result.
    /// </summary>
    public static bool IsNRFPrimaryFirmareFlashingSupported(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.IGLA_TOR_NRF: return true;
            case DEVICE.PELVITIX_TASB_NRF: return true;

            default:
                {
                    if (deviceType == DEVICE.PELVITIX_X_NRF)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
        }
    }

    /// <summary>
    /// Gate for IsSettingsFeatureSupported and IsAdvancedOptionsFeatureSupported. Both return false
    /// at once for any type not listed here, such as ANY, TOR, BT3, COMFORT, KEYLESS_START or
    /// IGLA_TOR_BT, whatever the firmware versions.
    /// </summary>
    public static bool IsConfigurableDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.IGLA_TOR_NRF:
            case DEVICE.SIMPLE_INFO_RELAY:
            case DEVICE.KEY_CALCULATOR:
            case DEVICE.PRO:
            case DEVICE.KEYLESS_BLOCK_LINUX:
            case DEVICE.IGLA_KL2:
            case DEVICE.AUTOSTART:
            case DEVICE.SLAVE:
            case DEVICE.IGLA_C:
            case DEVICE.PELVITIX_TASB:
            case DEVICE.IGLA_C_NRF52:
            case DEVICE.IGLA_X:
            case DEVICE.IGLA_X_ALARM:
            case DEVICE.ZOND_T:
            case DEVICE.SLAVE2:
            case DEVICE.KEYLESS_BLOCK:
            case DEVICE.IGLA_X2_ALARM_1_C:
            case DEVICE.IGLA_X2_SIMPLE_2_C:
            case DEVICE.IGLA_V:
            case DEVICE.IGLA_V2:
            case DEVICE.ZOND_BT:
            case DEVICE.IGLA_M:
            case DEVICE.IGLA_M2:
            case DEVICE.PELVITIX_TASB_NRF:
            case DEVICE.SIMPLE_INFO_TABLO:
            case DEVICE.IGLA_X2_SIMPLE_1_C:
            case DEVICE.SIGNALIZER:
            case DEVICE.SLAVE3:
            case DEVICE.PELVITIX_X_NRF:
            case DEVICE.SLAVE4:
            case DEVICE.IGLA_X2_1:
            case DEVICE.IGLA_X2_2:
            case DEVICE.IGLA_X2_ALARM_1:
            case DEVICE.AUTOSTART_FD4G:
            case DEVICE.IGLA_X2_S1_RPP_1:
            case DEVICE.IGLA_X2_S1_RPP_2:
            case DEVICE.PELVITIX_MA:
            case DEVICE.MULTISERV_FD4G:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// The answer comes entirely from the IglaLib routine, and AggressiveInlining only asks the JIT
    /// to inline this wrapper. CanShowSerialNumber and the IGLA_V exclusions below depend on it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsNRF52Device(this DeviceTypeIdentity self) => IglaLib.DeviceTypeRoutine.isDualModeNRF52Device(self.DeviceType);

    /// <summary>
    /// IsDFUModeSupported uses this as its first gate. Like IsNRF52Device, it passes the raw
    /// DeviceType straight to IglaLib.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasNRFOnDevice(this DeviceTypeIdentity self) => IglaLib.DeviceTypeRoutine.hasNRFOnDevice(self.DeviceType);

    /// <summary>
    /// Closed list of five types treated as having no NRF. Any type absent from it, including a
    /// newly added one, counts as having NRF through IsDeviceWithNRF.
    /// </summary>
    public static bool IsDeviceWithoutNRF(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.IGLA_M:
            case DEVICE.IGLA_M2:
            case DEVICE.SIMPLE_INFO_TABLO:
            case DEVICE.KEYLESS_START:
            case DEVICE.MULTISERV_FD4G:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Derived only from the five-type list in IsDeviceWithoutNRF; it does not consult
    /// HasNRFOnDevice.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsDeviceWithNRF(this DeviceTypeIdentity self) => false == self.IsDeviceWithoutNRF();

    /// <summary>
    /// These are the three types whose main-version thresholds in the feature methods below are 1.0
    /// or 1.1 rather than 3.x values. For example, PELVITIX_TASB_NRF needs main 1.1 for settings,
    /// while IGLA_TOR_NRF passes at 1.0.
    /// </summary>
    public static bool IsDeviceNRFOnly(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.IGLA_TOR_NRF: return true;
            case DEVICE.PELVITIX_TASB_NRF: return true;

            default:
                {
                    if (deviceType == DEVICE.PELVITIX_X_NRF)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                } 
        }
    }

    /// <summary>
    /// Fifteen types: all eight Platform X types, the three NRF-only types, and IGLA_M, IGLA_M2,
    /// SIMPLE_INFO_TABLO and MULTISERV_FD4G.
    /// </summary>
    public static bool IsUIMP20DeviceType(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.IGLA_TOR_NRF: return true;
            case DEVICE.IGLA_X: return true;
            case DEVICE.IGLA_X_ALARM: return true;
            case DEVICE.IGLA_M: return true;
            case DEVICE.IGLA_M2: return true;
            case DEVICE.SIMPLE_INFO_TABLO: return true;
            case DEVICE.MULTISERV_FD4G: return true;
            case DEVICE.PELVITIX_TASB_NRF: return true;
            case DEVICE.PELVITIX_X_NRF: return true;
            case DEVICE.IGLA_X2_1: return true;
            case DEVICE.IGLA_X2_2: return true;
            case DEVICE.IGLA_X2_ALARM_1: return true;
            case DEVICE.AUTOSTART_FD4G: return true;
            case DEVICE.IGLA_X2_S1_RPP_1: return true;
            case DEVICE.IGLA_X2_S1_RPP_2: return true;

            default: return false;
        }
    }

    /// <summary>
    /// Union of the file-system and flash-memory flashing sets above. IsSupportedDescriptionConfig
    /// is exactly this test, and the reset-all and siren checks use it to apply main thresholds of
    /// 1.0 and 2.3.
    /// </summary>
    public static bool IsPlatformXDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.IGLA_X: return true;
            case DEVICE.IGLA_X2_1: return true;
            case DEVICE.IGLA_X2_2: return true;
            case DEVICE.IGLA_X2_ALARM_1: return true;
            case DEVICE.IGLA_X2_S1_RPP_1: return true;
            case DEVICE.IGLA_X2_S1_RPP_2: return true;
            case DEVICE.IGLA_X_ALARM: return true;
            case DEVICE.AUTOSTART_FD4G: return true;

            default: return false;
        }
    }

    /// <summary>
    /// True for exactly the union of IsIglaXFamilyDescriptor and IsIglaX2FamilyDescriptor. It
    /// excludes the alarm, RPP and FD4G types that IsPlatformXDevice includes.
    /// </summary>
    public static bool IsIglaXDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (
            deviceType == DEVICE.IGLA_X||
            deviceType == DEVICE.IGLA_X2_1||
            deviceType == DEVICE.IGLA_X2_2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Matches only IGLA_X, since the X2 variants are answered by IsIglaX2FamilyDescriptor. The
    /// learning and panic checks test both with the same 2.4.0 threshold.
    /// </summary>
    public static bool IsIglaXFamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        return deviceType == DEVICE.IGLA_X;
    }

    public static bool IsIglaX2FamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (
            deviceType == DEVICE.IGLA_X2_1 ||
            deviceType == DEVICE.IGLA_X2_2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// None of COMFORT, IGLA_S or IGLA_S2 is in IsConfigurableDevice, so settings and advanced
    /// options are refused for all three.
    /// </summary>
    public static bool IsComfortFamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (deviceType == DEVICE.COMFORT ||
            deviceType == DEVICE.IGLA_S ||
            deviceType == DEVICE.IGLA_S2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// MULTISERV_FD4G belongs here as well as to the legacy family. Checks that test this family
    /// treat it like IGLA_M: refused for key-fob and phone pairing, accepted for the warning button
    /// at any version.
    /// </summary>
    public static bool IsIglaMFamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (
            deviceType == DEVICE.IGLA_M ||
            deviceType == DEVICE.IGLA_M2 ||
            deviceType == DEVICE.MULTISERV_FD4G)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The reset, learning, panic and warning checks combine this with IsNRF52Device. IGLA_V and
    /// IGLA_V2 are therefore refused there only when IsNRF52Device is also true for them.
    /// </summary>
    public static bool IsIglaSilverFamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (
            deviceType == DEVICE.IGLA_V ||
            deviceType == DEVICE.IGLA_V2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Only plain AUTOSTART matches here. AUTOSTART_FD4G is answered by
    /// IsAutostartFDFamilyDescriptor, and the feature checks test the two separately.
    /// </summary>
    public static bool IsAutostartFamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        return deviceType == DEVICE.AUTOSTART;
    }

    /// <summary>
    /// Same single-type test as IsAutostartFDFamilyDevice further down; both match only
    /// AUTOSTART_FD4G.
    /// </summary>
    public static bool IsAutostartFDFamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        return deviceType == DEVICE.AUTOSTART_FD4G;
    }

    /// <summary>
    /// Matches KEY_CALCULATOR and KEYLESS_BLOCK_LINUX but not KEYLESS_BLOCK, which sits in the
    /// Igla100 NRF51 family instead.
    /// </summary>
    public static bool IsKeylessBlockFamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (deviceType == DEVICE.KEY_CALCULATOR ||
            deviceType == DEVICE.KEYLESS_BLOCK_LINUX)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Broad set of twenty-two types that overlaps several narrower families: the slaves,
    /// IGLA_V/IGLA_V2, IGLA_M/IGLA_M2/MULTISERV_FD4G and the IGLA_C types all appear elsewhere too.
    /// </summary>
    public static bool IsIglaLegacyFamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.ANY: return true;
            case DEVICE.TOR: return true;
            case DEVICE.PRO: return true;
            case DEVICE.IGLA_KL2: return true;
            case DEVICE.SLAVE: return true;
            case DEVICE.IGLA_C: return true;
            case DEVICE.IGLA_C_NRF52: return true;
            case DEVICE.ZOND_T: return true;
            case DEVICE.SLAVE2: return true;
            case DEVICE.BT3: return true;
            case DEVICE.KEYLESS_BLOCK: return true;
            case DEVICE.IGLA_X2_ALARM_1_C: return true;
            case DEVICE.IGLA_X2_SIMPLE_2_C: return true;
            case DEVICE.IGLA_V: return true;
            case DEVICE.IGLA_V2: return true;
            case DEVICE.IGLA_M: return true;
            case DEVICE.IGLA_M2: return true;
            case DEVICE.IGLA_X2_SIMPLE_1_C: return true;
            case DEVICE.SIGNALIZER: return true;
            case DEVICE.SLAVE3: return true;
            case DEVICE.SLAVE4: return true;
            case DEVICE.MULTISERV_FD4G: return true;

            default: return false;
        }
    }

    /// <summary>
    /// Settings and advanced options accept the four slave types at any version. Siren pairing
    /// accepts them once radio 8.1 and main 3.11 are met.
    /// </summary>
    public static bool IsIglaSlaveFamilyDescriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.SLAVE: return true;
            case DEVICE.SLAVE3: return true;
            case DEVICE.SLAVE2: return true;
            case DEVICE.SLAVE4: return true;

            default: return false; 
        }       
    }

    public static bool IsIglaProFamilyDecriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        return deviceType == DEVICE.PRO;
    }

    public static bool IsZondFamilyDecriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        return deviceType == DEVICE.ZOND_BT;
    }

    /// <summary>
    /// These are the two types that IsSettingsResetV0Supported always accepts and that
    /// IsSettingsResetSupported and IsRunResetAllSettingsFeatureSupported refuse.
    /// </summary>
    public static bool IsPelvitixLegacyFamilyDecriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (deviceType == DEVICE.PELVITIX_TASB ||
            deviceType == DEVICE.PELVITIX_MA)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    public static bool IsPelvitix3FamilyDecriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        return deviceType == DEVICE.KVDEV3;
    }

    public static bool IsTorBtFamilyDecriptor(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        return deviceType == DEVICE.IGLA_TOR_BT;
    }

    /// <summary>
    /// Union of the NRF51 pair (IGLA_C, KEYLESS_BLOCK) and IGLA_C_NRF52. Most feature checks test
    /// it next to IsIglaCFamilyDevice and give both the same answer, often a main 3.13 threshold.
    /// </summary>
    public static bool IsIgla100FamilyDevice(this DeviceTypeIdentity self)
    {
        return IsIgla100NRF51FamilyDevice(self) || IsIgla100NRF52FamilyDevice(self);
    }

    public static bool IsIgla100NRF51FamilyDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (deviceType == DEVICE.IGLA_C ||
            deviceType == DEVICE.KEYLESS_BLOCK)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool IsIgla100NRF52FamilyDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        return deviceType == DEVICE.IGLA_C_NRF52;
    }

    /// <summary>
    /// The three X2 "_C" types. Along with the Igla100 types, they are refused for service mode,
    /// key-fob pairing, phone pairing and siren pairing.
    /// </summary>
    public static bool IsIglaCFamilyDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (deviceType == DEVICE.IGLA_X2_ALARM_1_C ||
            deviceType == DEVICE.IGLA_X2_SIMPLE_2_C ||
            deviceType == DEVICE.IGLA_X2_SIMPLE_1_C)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same five types as IsPlatformXFlashMemoryFlashingSupported. They split exactly into
    /// IsIglaFDPlatformFamilyDevice, IsIglaAlarmFDPlatformFamilyDevice and AUTOSTART_FD4G.
    /// </summary>
    public static bool IsFDPlatformFamilyDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.IGLA_X2_ALARM_1: return true;
            case DEVICE.AUTOSTART_FD4G: return true;
            case DEVICE.IGLA_X_ALARM: return true;
            case DEVICE.IGLA_X2_S1_RPP_1: return true;
            case DEVICE.IGLA_X2_S1_RPP_2: return true;

            default: return false;
        }
    }

    public static bool IsIglaFDPlatformFamilyDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (
            deviceType == DEVICE.IGLA_X2_ALARM_1||
            deviceType == DEVICE.IGLA_X2_S1_RPP_1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool IsIglaAlarmFDPlatformFamilyDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        if (
            deviceType == DEVICE.IGLA_X_ALARM ||
            deviceType == DEVICE.IGLA_X2_S1_RPP_2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool IsAutostartFDFamilyDevice(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        return deviceType == DEVICE.AUTOSTART_FD4G;
    }

    #endregion

    #region Companion методы
    /// <summary>
    /// Maps each NRF-only type to its server destination code. Any other type throws
    /// InvalidOperationException, so callers check IsDeviceNRFOnly first.
    /// </summary>
    public static DEST_CODE NRFDeviceTypeToServerCode(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.PELVITIX_TASB_NRF => DEST_CODE.UI_SIGNALING,
        DEVICE.IGLA_TOR_NRF => DEST_CODE.UI_ACCESS,
        DEVICE.PELVITIX_X_NRF => DEST_CODE.UI_ALARM,
        _ => throw new InvalidOperationException()
    };


    /// <summary>
    /// Можно ли отображать серийный номер
    /// </summary>
    public static bool CanShowSerialNumber(this DeviceTypeIdentity deviceType)
    {
        // Only types for which IsNRF52Device is true can show a serial number. Zond, IGLA_C family
        // and Igla100 family types are then excluded even when they pass that test.
        if (IsNRF52Device(deviceType))
        {
            if (IsZondFamilyDecriptor(deviceType))
            {
                return false;
            }

            if (IsIglaCFamilyDevice(deviceType))
            {
                return false;
            }

            if (IsIgla100FamilyDevice(deviceType))
            {
                return false;
            }

            return true;
        }

        return false;
    }

    #endregion

    #region Сервисные функции-конкректных режимов UIP 3.0+

    /// <summary>
    /// Ordered chain: the configurable gate, then per-family thresholds, then a default of radio
    /// 7.1. For example, PRO is configurable but matches no family, so it reaches the last line;
    /// with nrf 7.0 it gets false whatever its main version.
    /// </summary>
    public static bool IsSettingsFeatureSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion stm, IglaLib.FirmwareNumericVersion nrf)
    {
        if (false == IsConfigurableDevice(self))
        {
            return false;
        }

        if (IsIgla100FamilyDevice(self)||
            IsIglaCFamilyDevice(self))
        {
            // Only main firmware counts for these types. IGLA_C with stm 3.12 is refused and with
            // 3.13 accepted, whatever the radio version.
            return stm >= (3, 13);
        }

        // PELVITIX_TASB_NRF needs main 1.1, while the other two NRF-only types accept 1.0.
        if (IsDeviceNRFOnly(self))
        {
            if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
            {
                return stm >= (1, 1);
            }

            return stm.GreatherOrEqualsTo(1, 0);
        }

        if (self.IsDeviceType(DEVICE.IGLA_C_NRF52, DEVICE.IGLA_X2_SIMPLE_1_C))
        {
            var a0 = stm >= (3, 13);
            var a1 = nrf >= (7, 1);

            return a0 && a1;
        }

        // Plain AUTOSTART needs both versions to pass. For example, main 1.3 with radio 6.0 fails
        // on the radio side.
        if (IsAutostartFamilyDescriptor(self))
        {
            var a0 = stm.GreatherOrEqualsTo(1, 3);
            var a1 = nrf.GreatherOrEqualsTo(6, 1);

            return a0 && a1;
        }

        if (IsKeylessBlockFamilyDescriptor(self))
        {
            var a0 = stm.GreatherOrEqualsTo(3, 5);
            var a1 = nrf.GreatherOrEqualsTo(7, 1);

            return a0 && a1;
        }

        // Once configurable, Zond, IGLA_X/X2, the IGLA_M family, slaves and SIMPLE_INFO_TABLO are
        // accepted at any version.
        if (IsZondFamilyDecriptor(self))
        {
            return true;
        }

        if (IsIglaXDevice(self))
        {
            return true;
        }

        if(IsIglaMFamilyDescriptor(self))
        {
            return true;
        }

        if(IsIglaSlaveFamilyDescriptor(self))
        {
            return true;
        }

        if(self.IsDeviceType(DEVICE.SIMPLE_INFO_TABLO))
        {
            return true;
        }

        return nrf.GreatherOrEqualsTo(7, 1);
    }

    /// <summary>
    /// Follows the same order of checks and the same thresholds as IsSettingsFeatureSupported, from
    /// the configurable gate to the radio 7.1 default.
    /// </summary>
    public static bool IsAdvancedOptionsFeatureSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion stm, IglaLib.FirmwareNumericVersion nrf)
    {
        if (false == IsConfigurableDevice(self))
        {
            return false;
        }

        if (
            IsIgla100FamilyDevice(self)
            ||
            IsIglaCFamilyDevice(self))
        {
            return stm >= (3, 13);
        }

        if (IsDeviceNRFOnly(self))
        {
            if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
            {
                return stm >= (1, 1);
            }

            return stm >= (1, 0);
        }

        if (self.IsDeviceType(DEVICE.IGLA_C_NRF52, DEVICE.IGLA_X2_SIMPLE_1_C))
        {
            var a0 = stm >= (3, 13);
            var a1 = nrf >= (7, 1);

            return a0 && a1;
        }

        if (IsAutostartFamilyDescriptor(self))
        {
            var a0 = stm.GreatherOrEqualsTo(1, 3);
            var a1 = nrf.GreatherOrEqualsTo(6, 1);

            return a0 && a1;
        }

        if(IsKeylessBlockFamilyDescriptor(self))
        {
            var a0 = stm.GreatherOrEqualsTo(3, 5);
            var a1 = nrf.GreatherOrEqualsTo(7, 1);

            return a0 && a1;
        }

        if (IsZondFamilyDecriptor(self))
        {
            return true;
        }

        if (IsIglaXDevice(self))
        {
            return true;
        }

        if (IsIglaMFamilyDescriptor(self))
        {
            return true;
        }

        if (IsIglaSlaveFamilyDescriptor(self))
        {
            return true;
        }

        if (self.IsDeviceType(DEVICE.SIMPLE_INFO_TABLO))
        {
            return true;
        }

        return nrf.GreatherOrEqualsTo(7, 1);
    }

    public static bool IsSettingsResetSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion stm, IglaLib.FirmwareNumericVersion nrf)
    {
        // PELVITIX_TASB_NRF is the only NRF-only type with this reset. The default at the end is true
        // for every type not named.
        if (self.IsDeviceType(DEVICE.PELVITIX_X_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return false;
        }

        // PELVITIX_TASB_NRF at main 1.0 gets false and at 1.1 true; the radio version is not read
        // on this path.
        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return stm >= (1, 1);
        }

        if (IsIgla100FamilyDevice(self))
        {
            return false;
        }

        if (IsIglaCFamilyDevice(self))
        {
            return false;
        }

        // For AUTOSTART, main 3.13 selects this reset. Below that, IsSettingsResetV0Supported
        // returns true instead: main 3.12 gives V0, and 3.13 gives this one.
        if (IsAutostartFamilyDescriptor(self))
        {
            return stm >= (3, 13);
        }

        if (IsPelvitixLegacyFamilyDecriptor(self))
        {
            return false;
        }

        // NOTE: IGLA_V — NRF52 устройства НЕ поддерживают
        if (IsIglaSilverFamilyDescriptor(self) && IsNRF52Device(self))
        {
            return false;
        }

        // Types not named above get true with no version check, for example PRO, the slaves, the
        // IGLA_M family and every Platform X type.
        return true;
    }

    /// <summary>
    /// Equivalent to IsPlatformXDevice, so description config exists only for the eight Platform X
    /// types.
    /// </summary>
    public static bool IsSupportedDescriptionConfig(this DeviceTypeIdentity self)
    {
        if (false == self.IsPlatformXDevice())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Five types. IsKeyCalculationLearningModeFeatureSupported lists the same five, so learning
    /// mode is never offered without key calculation.
    /// </summary>
    public static bool IsKeyCalculationFeatureSupported(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.AUTOSTART: return true;
            case DEVICE.AUTOSTART_FD4G: return true;
            case DEVICE.IGLA_X: return true;
            case DEVICE.IGLA_X2_1: return true;
            case DEVICE.IGLA_X2_2: return true;

            default: return false;
        }
    }

    public static bool IsKeyCalculationLearningModeFeatureSupported(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.AUTOSTART: return true;
            case DEVICE.AUTOSTART_FD4G: return true;
            case DEVICE.IGLA_X: return true;
            case DEVICE.IGLA_X2_1: return true;
            case DEVICE.IGLA_X2_2: return true;

            default: return false;
        }
    }

    /// <summary>
    /// Defaults to true: only the eight listed types are refused, so a newly added DEVICE value
    /// gets service mode.
    /// </summary>
    public static bool IsServiceModeFeatureSupported(this DeviceTypeIdentity self)
    {
        var deviceType = self.DeviceType;

        switch (deviceType)
        {
            case DEVICE.SIMPLE_INFO_TABLO: return false;

            case DEVICE.PELVITIX_TASB_NRF: return false;

            case DEVICE.IGLA_C: return false;

            case DEVICE.KEYLESS_BLOCK: return false;
            case DEVICE.IGLA_X2_ALARM_1_C: return false;
            case DEVICE.IGLA_X2_SIMPLE_2_C: return false;

            case DEVICE.IGLA_C_NRF52: return false;
            case DEVICE.IGLA_X2_SIMPLE_1_C: return false;

            default: return true;
        }
    }

    /// <summary>
    /// A null stm or InvalidVersion is refused before any type check. After that come the NRF-only
    /// thresholds of 1.1 and 1.0, then 3.13 for IGLA_C and Igla100 types. Other types need main
    /// 3.11, except legacy Pelvitix, which is always refused; a SLAVE at 3.10 gets false, at 3.11
    /// true.
    /// </summary>
    public static bool IsRunResetAllSettingsFeatureSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion stm, IglaLib.FirmwareNumericVersion nrf)
    {
        if (stm is null)
        {
            return false;
        }

        if (stm == IglaLib.FirmwareNumericVersion.InvalidVersion)
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return stm >= (1, 1);
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_X_NRF))
        {
            return stm >= (1, 0);
        }

        if (self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return stm >= (1, 0);
        }

        if (IsIgla100FamilyDevice(self))
        {
            return stm >= (3, 13);
        }

        if (IsIglaCFamilyDevice(self))
        {
            return stm >= (3, 13);
        }

        // AUTOSTART_FD4G is a Platform X type, so it stops here with the 1.0 threshold and never
        // reaches the AUTOSTART 3.13 check below.
        if (IsPlatformXDevice(self))
        {
            return stm >= (1, 0);
        }

        if (IsAutostartFamilyDescriptor(self))
        {
            return stm >= (3, 13);
        }

        if (IsPelvitixLegacyFamilyDecriptor(self))
        {
            return false;
        }

        return stm.GreatherOrEqualsTo(3, 11);
    }

    /// <summary>
    /// For AUTOSTART this is the complement of the 3.13 threshold used in IsSettingsResetSupported
    /// and IsRunResetAllSettingsFeatureSupported: main 3.12 gives true here and false there. Every
    /// type other than AUTOSTART and the two legacy Pelvitix types gets false.
    /// </summary>
    public static bool IsSettingsResetV0Supported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion stm, IglaLib.FirmwareNumericVersion nrf)
    {
        switch(self.DeviceType)
        {
            case DEVICE.AUTOSTART:
                {
                    return stm < (3, 13);
                }

            // Legacy Pelvitix types always use this path. IsSettingsResetSupported and
            // IsRunResetAllSettingsFeatureSupported both return false for them.
            case DEVICE.PELVITIX_TASB:
                {
                    return true;
                }

            case DEVICE.PELVITIX_MA:
                {
                    return true;
                }

            default:
                {
                    return false;
                }
        }
    }

    /// <summary>
    /// The first four checks cover every Platform X type except AUTOSTART_FD4G, each at main 2.4.0;
    /// AUTOSTART_FD4G is refused further down. Any type not refused by name falls through to true
    /// at any version, for example PRO or a slave.
    /// </summary>
    public static bool IsLearningModeFeatureSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion stmVersion)
    {
        if (IsIglaXFamilyDescriptor(self))
        {
            return stmVersion >= (2,4,0);
        }

        if (IsIglaX2FamilyDescriptor(self))
        {
            return stmVersion >= (2, 4, 0);
        }

        if(IsIglaAlarmFDPlatformFamilyDevice(self))
        {
            return stmVersion >= (2, 4, 0);
        }

        if (IsIglaFDPlatformFamilyDevice(self))
        {
            return stmVersion >= (2,4, 0); 
        }

        if (IsIgla100FamilyDevice(self))
        {
            return false;
        }

        if (IsIglaCFamilyDevice(self))
        {
            return false;
        }

        if (IsKeylessBlockFamilyDescriptor(self))
        {
            return false;
        }

        if(IsAutostartFamilyDescriptor(self))
        {
            return false;
        }

        if(IsZondFamilyDecriptor(self))
        {
            return false;
        }

        if(IsAutostartFDFamilyDescriptor(self))
        {
            return false;
        }

        if(IsPelvitixLegacyFamilyDecriptor(self))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.SIMPLE_INFO_TABLO))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_X_NRF))
        {
            return false;
        }

        if(self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return false;
        }

        // NOTE: IGLA_V — NRF52 устройства НЕ поддерживают Обучение и Режим тревоги
        if (IsIglaSilverFamilyDescriptor(self) && IsNRF52Device(self))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same order as IsLearningModeFeatureSupported, except that IGLA_C and Igla100 types are
    /// accepted from main 3.13.0 instead of refused.
    /// </summary>
    public static bool IsPanicButtonFeatureSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion stmVersion)
    {
        if (IsIglaXFamilyDescriptor(self))
        {
           return stmVersion >= (2, 4, 0);
        }

        if (IsIglaX2FamilyDescriptor(self))
        {
            return stmVersion >= (2, 4, 0);
        }

        if (IsIglaAlarmFDPlatformFamilyDevice(self))
        {
            return stmVersion >= (2, 4, 0);
        }

        if (IsIglaFDPlatformFamilyDevice(self))
        {
            return stmVersion >= (2, 4, 0);
        }

        // For example, IGLA_X2_SIMPLE_1_C at main 3.12.x gets false and at 3.13.0 true.
        if (IsIglaCFamilyDevice(self))
        {
            return stmVersion >= (3, 13, 0);
        }

        if (IsIgla100FamilyDevice(self))
        {
            return stmVersion >= (3, 13, 0);
        }

        if (IsKeylessBlockFamilyDescriptor(self))
        {
            return false;
        }

        if (IsAutostartFamilyDescriptor(self))
        {
            return false;
        }

        if (IsZondFamilyDecriptor(self))
        {
            return false;
        }

        if (IsAutostartFDFamilyDescriptor(self))
        {
            return false;
        }

        if (IsPelvitixLegacyFamilyDecriptor(self))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.SIMPLE_INFO_TABLO))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_X_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return false;
        }

        // NOTE: IGLA_V — NRF52 устройства НЕ поддерживают Обучение и Режим тревоги
        if (IsIglaSilverFamilyDescriptor(self) && IsNRF52Device(self))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The default is true, so any type not named here, including a newly added one, gets key-fob
    /// pairing. PELVITIX_X_NRF is the only NRF-only type that gets it.
    /// </summary>
    public static bool IsKeyFobsPairingFeatureSupported(this DeviceTypeIdentity self)
    {
        if (self.IsDeviceType(DEVICE.PELVITIX_X_NRF))
        {
            return true;
        }

        if (self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return false;
        }

        if (IsIgla100FamilyDevice(self))
        {
            return false;
        }

        if (IsIglaCFamilyDevice(self))
        {
            return false;
        }

        if (IsZondFamilyDecriptor(self))
        {
            return false;
        }

        if (IsAutostartFamilyDescriptor(self))
        {
            return false;
        }

        if (IsAutostartFDFamilyDescriptor(self))
        {
            return false;
        }

        // The IGLA_M family, including MULTISERV_FD4G, is refused here, although
        // IsUserWarningButtonFeatureSupported accepts it at any version.
        if (IsIglaMFamilyDescriptor(self))
        {
            return false;
        }

        if(self.IsDeviceType(DEVICE.SIMPLE_INFO_TABLO))
        {
            return false;
        }

        if(self.IsDeviceType(DEVICE.SLAVE4))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Refuses a set of families itself, then leaves every remaining type to
    /// IsModernPairingFeatureSupported. SIMPLE_INFO_TABLO and SLAVE4, not refused here, are refused
    /// there, and PRO ends up needing radio 7.9.
    /// </summary>
    public static bool IsPhonesPairingFeatureSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion nrfVersion)
    {
        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return false;
        }

        if (IsIgla100FamilyDevice(self))
        {
            return false;
        }

        if (IsIglaCFamilyDevice(self))
        {
            return false;
        }
        if (IsAutostartFamilyDescriptor(self))
        {
            return false;
        }
        if (IsAutostartFDFamilyDescriptor(self))
        {
            return false;
        }
        if(IsZondFamilyDecriptor(self))
        {
            return false;
        }
        if (IsIglaMFamilyDescriptor(self))
        {
            return false;
        }
        // Once the local refusals pass, the answer is exactly that of
        // IsModernPairingFeatureSupported, including its radio thresholds.
        if(IsModernPairingFeatureSupported(self, nrfVersion))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// IGLA_X, IGLA_X2_1 and IGLA_X2_2 pass at any radio version, and PELVITIX_X_NRF needs radio 1.0.
    /// Every other type not refused at the top needs radio 7.9.
    /// </summary>
    public static bool IsModernPairingFeatureSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion nrfVersion)
    {
        if (self.IsDeviceType(DEVICE.SIMPLE_INFO_TABLO))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.SLAVE4))
        {
            return false;
        }

        if (IsAutostartFamilyDescriptor(self))
        {
            return false;
        }

        if (IsAutostartFDFamilyDescriptor(self))
        {
            return false;
        }

        if (IsIgla100FamilyDevice(self))
        {
            return false;
        }

        if (IsIglaCFamilyDevice(self))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_X_NRF))
        {
            return nrfVersion >= (1, 0);
        }

        if (self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return nrfVersion >= (1, 0);
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return nrfVersion >= (1, 0);
        }

        // IsIglaXDevice covers only IGLA_X, IGLA_X2_1 and IGLA_X2_2. The alarm and RPP Platform X
        // types fall through to the 7.9 threshold, so IGLA_X_ALARM with radio 7.8 is refused.
        if (IsIglaXDevice(self))
        {
            return true;
        }

        return nrfVersion >= (7, 9);
    }

    /// <summary>
    /// NRF-only types are refused first. Then the IGLA_M family is accepted before any version is
    /// read, so IGLA_M, IGLA_M2 and MULTISERV_FD4G get true at any main version.
    /// </summary>
    public static bool IsUserWarningButtonFeatureSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion stmVersion)
    {
        if (self.IsDeviceType(DEVICE.PELVITIX_X_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return false;
        }

        if (IsIglaMFamilyDescriptor(self))
        {
            return true;
        }

        if (IsIgla100FamilyDevice(self)|| IsIglaCFamilyDevice(self))
        {
            return false;
        }

        if (IsAutostartFamilyDescriptor(self))
        {
            return false;
        }

        if(IsAutostartFDFamilyDescriptor(self))
        {
            return false;
        }

        // Only IGLA_X, IGLA_X2_1 and IGLA_X2_2 are refused here. IGLA_X_ALARM, IGLA_X2_ALARM_1 and
        // the RPP types reach the final main 3.9 test, so IGLA_X2_ALARM_1 at main 2.5 gets false.
        if (IsIglaXDevice(self))
        {
            return false;
        }

        if (IsZondFamilyDecriptor(self))
        {
            return false;
        }

        if (IsKeylessBlockFamilyDescriptor(self))
        {
            return false;
        }
        if (self.IsDeviceType(DEVICE.SIMPLE_INFO_TABLO))
        {
            return false;
        }

        // NOTE: IGLA_V/BT51 — NRF52 устройства НЕ поддерживают Тревожную кнопку
        if (IsIglaSilverFamilyDescriptor(self) && IsNRF52Device(self))
        {
            return false;
        }

        // Remaining types, for example PRO, slaves and legacy Pelvitix, need main firmware 3.9.
        return stmVersion >= (3, 9);
    }

    /// <summary>
    /// Requires both HasNRFOnDevice and radio 8.0, so radio 7.9 is refused even on a device that
    /// has NRF.
    /// </summary>
    public static bool IsDFUModeSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion nrfVersion)
    {
        if (false == self.HasNRFOnDevice())
        {
            return false;
        }

        return nrfVersion >= (8,0);
    }

    public static bool IsSirenPairingSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion nrfVersion, IglaLib.FirmwareNumericVersion stmVersion)
    {
        if (self.IsDeviceType(DEVICE.PELVITIX_X_NRF))
        {
            return false;
        }

        if(self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return false;
        }

        // This radio firmware gate runs before every family check. Below radio 8.1, even the
        // legacy Pelvitix devices accepted just below are refused. The three NRF-only types are
        // already refused above, whatever their version.
        if (nrfVersion < (8, 1))
        {
            return false;
        }

        if (IsIgla100FamilyDevice(self))
        {
            return false;
        }

        if (IsIglaCFamilyDevice(self))
        {
            return false;
        }

        if (IsPelvitixLegacyFamilyDecriptor(self))
        {
            return true;
        }

        if (IsAutostartFamilyDescriptor(self))
        {
            return false;
        }

        if (IsAutostartFDFamilyDescriptor(self))
        {
            return false;
        }

        // Platform X types skip the main 3.11 floor below. For example, IGLA_X with radio 8.1 and
        // main 2.3 gets true, while AUTOSTART_FD4G was already refused just above.
        if (IsPlatformXDevice(self))
        {
            return stmVersion >= (2,3);
        }

        // Remaining types need main 3.11. Slaves pass there, while PRO, IGLA_KL2 and SIGNALIZER
        // need 3.12.2, so PRO at 3.12.1 gets false. Any other type, for example IGLA_M, ends in
        // false.
        if (stmVersion < (3, 11))
        {
            return false;
        }

        if (IsIglaSlaveFamilyDescriptor(self))
        {
            return true;
        }

        if (stmVersion >= (3, 12, 2))
        {
            if (self.IsDeviceType(DEVICE.PRO))
            {
                return true;
            }

            if (self.IsDeviceType(DEVICE.IGLA_KL2, DEVICE.SIGNALIZER))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// After the NRF-only refusals and the radio 8.1 gate, only the nine listed types can pass. The
    /// Platform X types there need main 2.5; PRO, IGLA_KL2, SLAVE and SLAVE2 need 3.11; SLAVE3,
    /// SLAVE4 and the RPP types are refused.
    /// </summary>
    public static bool IsTorBtPairingSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion nrfVersion, IglaLib.FirmwareNumericVersion stmVersion)
    {
        if (self.IsDeviceType(DEVICE.PELVITIX_X_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.IGLA_TOR_NRF))
        {
            return false;
        }

        if (self.IsDeviceType(DEVICE.PELVITIX_TASB_NRF))
        {
            return false;
        }

        if (nrfVersion < (8, 1))
        {
            return false;
        }

        switch (self.DeviceType)
        {
            case DEVICE.IGLA_X2_ALARM_1: return stmVersion >= (2, 5);
            case DEVICE.IGLA_X_ALARM: return stmVersion >= (2, 5);
            case DEVICE.IGLA_KL2: return stmVersion >= (3, 11);
            case DEVICE.PRO: return stmVersion >= (3, 11);
            case DEVICE.SLAVE: return stmVersion >= (3, 11);
            case DEVICE.SLAVE2: return stmVersion >= (3, 11);
            case DEVICE.IGLA_X: return stmVersion >= (2, 5);
            case DEVICE.IGLA_X2_1: return stmVersion >= (2, 5);
            case DEVICE.IGLA_X2_2: return stmVersion >= (2, 5);

            default: return false;
        }
    }

    /// <summary>
    /// Режим «сервисной» кнопки
    /// FSF Ver.2.4
    /// </summary>
    public static bool IsAlternativeServiceButtonSupported(this DeviceTypeIdentity self, IglaLib.FirmwareNumericVersion nrfVersion, IglaLib.FirmwareNumericVersion stmVersion)
    {
        // Accepts seven Platform X types, every one except AUTOSTART_FD4G, each from main 2.4; any
        // other type is refused.
        switch (self.DeviceType)
        {
            case DEVICE.IGLA_X: return stmVersion >= (2, 4);
            case DEVICE.IGLA_X2_1: return stmVersion >= (2, 4);
            case DEVICE.IGLA_X2_2: return stmVersion >= (2, 4);
            case DEVICE.IGLA_X2_ALARM_1: return stmVersion >= (2, 4);
            case DEVICE.IGLA_X_ALARM: return stmVersion >= (2, 4);
            case DEVICE.IGLA_X2_S1_RPP_1: return stmVersion >= (2, 4);
            case DEVICE.IGLA_X2_S1_RPP_2: return stmVersion >= (2, 4);

            default: return false;
        }
    }
    
    #endregion
}
