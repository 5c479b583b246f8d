/*
 * Answers yes/no questions about a device from its DeviceType: which family it belongs to, and
 * which features or flashing paths apply to it. The first group of members are plain membership
 * tests over fixed sets of DEVICE values, and each returns false for any type it does not list.
 * The feature checks further down combine those tests in a fixed order, often with minimum STM and
 * NRF firmware versions, and return at the first rule that matches. Because many types belong to
 * several sets, moving a check up or down can change the answer for those types. Nothing is stored
 * between calls.
 */
using Author;
using GlobalConfLib;
using HexLib;
using IglaLib;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public static class DeviceTypeIdentityExtensions
{
    /// <summary>
    /// True for exactly the three Igla X types, the same set that IsIglaXDevice tests.
    /// </summary>
    public static bool IsPlatformXFileSystemFlashingSupported(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLAX => true,
        DEVICE.DEVICE_IGLAX_2 => true,
        DEVICE.DEVICE_IGLA_X_SILVER => true,
        _ => false,
    };

    /// <summary>
    /// True for the five FD Platform X types, the same set that IsFDPlatformFamilyDevice builds
    /// from its three family checks.
    /// </summary>
    public static bool IsPlatformXFlashMemoryFlashingSupported(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLAM_FD_PLATFORM_X => true,
        DEVICE.DEVICE_IGLA_FD_PLATFORM_X => true,
        DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X => true,
        DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X_ALARM => true,
        DEVICE.DEVICE_AUTOSTART_FD_PLATFORM_X => true,
        _ => false,
    };

    /// <summary>
    /// Same three types as IsDeviceNRFOnly.
    /// </summary>
    public static bool IsNRFPrimaryFirmareFlashingSupported(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_NRF52_IGLA => true,
        DEVICE.DEVICE_NRF52_IGLA_ONLY => true,
        DEVICE.DEVICE_NRF52_TUNER => true,
        _ => false,
    };

    /// <summary>
    /// This is the first gate of IsSettingsFeatureSupported and IsAdvancedOptionsFeatureSupported.
    /// DEVICE_NRF52_IGLA_ONLY, DEVICE_IGLA_CON_2, DEVICE_IGLA_CON_3, DEVICE_IGLA_CON_4 and
    /// DEVICE_TOR_BT_2 are not listed, so those two checks return false for them at that gate.
    /// DEVICE_NRF52_IGLA_ONLY therefore never reaches their NRF-only branch.
    /// </summary>
    public static bool IsConfigurableDevice(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_6_BUTTON => true,
        DEVICE.DEVICE_IGLAPRO => true,
        DEVICE.DEVICE_GB72 => true,
        DEVICE.DEVICE_GB72_CONF => true,
        DEVICE.DEVICE_PELVITIX_V3_IGLA_CONF => true,
        DEVICE.DEVICE_HIGLAOT => true,
        DEVICE.DEVICE_ACTIVE_MODULE => true,
        DEVICE.DEVICE_IGLA_SLAVE => true,
        DEVICE.DEVICE_COMFORT => true,
        DEVICE.DEVICE_COMFORT_BIG => true,
        DEVICE.DEVICE_IGLA_CON => true,
        DEVICE.DEVICE_AUTOSTART => true,
        DEVICE.DEVICE_NRF52_IGLA => true,
        DEVICE.DEVICE_IGLAX => true,
        DEVICE.DEVICE_IGLAX_2 => true,
        DEVICE.DEVICE_IGLA_X_SILVER => true,
        DEVICE.DEVICE_IGLA_X_SILVER_KPDR => true,
        DEVICE.DEVICE_IGLAM_FD_PLATFORM_X => true,
        DEVICE.DEVICE_IGLA_FD_PLATFORM_X => true,
        DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X => true,
        DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X_ALARM => true,
        DEVICE.DEVICE_AUTOSTART_FD_PLATFORM_X => true,
        DEVICE.DEVICE_IGLA => true,
        DEVICE.DEVICE_PELVITIX_V3_IGLA => true,
        DEVICE.DEVICE_NRF52_TUNER => true,
        DEVICE.DEVICE_TOR_BT => true,
        DEVICE.DEVICE_SIREN => true,
        DEVICE.DEVICE_KEYLESSBLOCK => true,
        DEVICE.DEVICE_KEYLESSBLOCK_PREMIUM => true,
        DEVICE.DEVICE_ACTIVE_MODULE_2 => true,
        DEVICE.DEVICE_TOR_BT_3 => true,
        _ => false,
    };

    /// <summary>
    /// Delegates to DeviceTypeRoutine, so the accepted types are defined there, not here.
    /// CanShowSerialNumber, IsSettingsResetSupported and the Silver refusals in the feature checks
    /// depend on its answer.
    /// </summary>
    public static bool IsNRF52Device(this DeviceTypeIdentity self) => DeviceTypeRoutine.isDualModeNRF52Device(self.DeviceType);
    /// <summary>
    /// Delegates to DeviceTypeRoutine. IsDFUModeSupported uses this as its first gate.
    /// </summary>
    public static bool HasNRFOnDevice(this DeviceTypeIdentity self) => DeviceTypeRoutine.hasNRFOnDevice(self.DeviceType);

    /// <summary>
    /// Matches four types through a when guard instead of listed cases, which gives the same result
    /// as an or-pattern over them.
    /// </summary>
    public static bool IsDeviceWithoutNRF(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE type when (type is DEVICE.DEVICE_HIGLAOT || type is DEVICE.DEVICE_ACTIVE_MODULE_2 || type is DEVICE.DEVICE_GB72 || type is DEVICE.DEVICE_TOR_BT) => true,
        _ => false
    };

    /// <summary>
    /// The NRF-only set. Many feature checks test it early and return, so these three types rarely
    /// reach the version rules further down. NRFDeviceTypeToServerCode accepts exactly these three.
    /// </summary>
    public static bool IsDeviceNRFOnly(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_NRF52_IGLA or DEVICE.DEVICE_NRF52_IGLA_ONLY or DEVICE.DEVICE_NRF52_TUNER => true,
        _ => false
    };

    /// <summary>
    /// True for fourteen types: all eight Platform X types plus DEVICE_NRF52_IGLA, DEVICE_HIGLAOT,
    /// DEVICE_GB72, DEVICE_TOR_BT, DEVICE_ACTIVE_MODULE_2 and DEVICE_NRF52_TUNER.
    /// </summary>
    public static bool IsUIMP20DeviceType(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLAX or DEVICE.DEVICE_NRF52_IGLA or DEVICE.DEVICE_HIGLAOT or DEVICE.DEVICE_GB72 or
            DEVICE.DEVICE_TOR_BT or DEVICE.DEVICE_ACTIVE_MODULE_2 or DEVICE.DEVICE_NRF52_TUNER or DEVICE.DEVICE_IGLAX_2 or
            DEVICE.DEVICE_IGLA_X_SILVER or DEVICE.DEVICE_IGLAM_FD_PLATFORM_X or DEVICE.DEVICE_IGLA_FD_PLATFORM_X or
            DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X or DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X_ALARM or DEVICE.DEVICE_AUTOSTART_FD_PLATFORM_X => true,
        _ => false
    };

    /// <summary>
    /// The three Igla X types plus the five FD Platform X types. DEVICE_IGLA_X_SILVER_KPDR is not
    /// in this set.
    /// </summary>
    public static bool IsPlatformXDevice(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLAX or DEVICE.DEVICE_IGLAX_2 or DEVICE.DEVICE_IGLA_X_SILVER or
            DEVICE.DEVICE_IGLAM_FD_PLATFORM_X or DEVICE.DEVICE_IGLA_FD_PLATFORM_X or
            DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X or DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X_ALARM or DEVICE.DEVICE_AUTOSTART_FD_PLATFORM_X => true,
        _ => false
    };

    public static bool IsIglaXDevice(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLAX or DEVICE.DEVICE_IGLAX_2 or DEVICE.DEVICE_IGLA_X_SILVER => true,
        _ => false
    };

    /// <summary>
    /// Only DEVICE_IGLAX. IsIglaX2FamilyDescriptor takes the other two Igla X types, so the two
    /// never both return true, and together they equal IsIglaXDevice.
    /// </summary>
    public static bool IsIglaXFamilyDescriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLAX => true,
        _ => false
    };

    public static bool IsIglaX2FamilyDescriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLAX_2 or DEVICE.DEVICE_IGLA_X_SILVER => true,
        _ => false
    };

    public static bool IsComfortFamilyDescriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_TREVOGALKA or DEVICE.DEVICE_NEW_COMFORT_ATTRACT or DEVICE.DEVICE_NEW_COMFORT_BIG_ATTRACT => true,
        _ => false
    };

    /// <summary>
    /// These three types also appear in IsIglaLegacyFamilyDescriptor.
    /// IsUserWarningButtonFeatureSupported grants them the feature before any version check.
    /// </summary>
    public static bool IsIglaMFamilyDescriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_HIGLAOT or DEVICE.DEVICE_GB72 or DEVICE.DEVICE_TOR_BT => true,
        _ => false
    };

    /// <summary>
    /// Unlike IsIglaXDevice, this set includes the KPDR variant.
    /// </summary>
    public static bool IsIglaSilverFamilyDescriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLA_X_SILVER or DEVICE.DEVICE_IGLA_X_SILVER_KPDR => true,
        _ => false
    };

    public static bool IsAutostartFamilyDescriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_AUTOSTART => true,
        _ => false
    };

    public static bool IsKeylessBlockFamilyDescriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_KEYLESSBLOCK or DEVICE.DEVICE_KEYLESSBLOCK_PREMIUM => true,
        _ => false
    };

    /// <summary>
    /// Overlaps several other sets: every IglaM, Slave, Igla 100 and Igla C member, and
    /// DEVICE_IGLAPRO, also return true here.
    /// </summary>
    public static bool IsIglaLegacyFamilyDescriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_GB72 or DEVICE.DEVICE_IGLAPRO or DEVICE.DEVICE_HIGLAOT or DEVICE.DEVICE_ACTIVE_MODULE or DEVICE.DEVICE_IGLA or
               DEVICE.DEVICE_IGLA_SLAVE or DEVICE.DEVICE_SIREN or DEVICE.DEVICE_TOR_BT or
               DEVICE.DEVICE_IGLA_CON or DEVICE.DEVICE_IGLA_CON_2 or
               DEVICE.DEVICE_IGLA_CON_3 or DEVICE.DEVICE_IGLA_CON_4 or
               DEVICE.DEVICE_TOR_BT_2 or DEVICE.DEVICE_TOR_BT_3 or
               DEVICE.DEVICE_IGLA_X_SILVER_KPDR => true,
        _ => false
    };

    public static bool IsIglaSlaveFamilyDescriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_ACTIVE_MODULE or DEVICE.DEVICE_IGLA_SLAVE or DEVICE.DEVICE_SIREN or DEVICE.DEVICE_TOR_BT_3 => true,
        _ => false
    };

    public static bool IsIglaProFamilyDecriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLAPRO => true,
        _ => false
    };

    public static bool IsZondFamilyDecriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_GB72_CONF => true,
        _ => false
    };

    public static bool IsPelvitixLegacyFamilyDecriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_PELVITIX_V3_IGLA or DEVICE.DEVICE_PELVITIX_V3_IGLA_CONF => true,
        _ => false
    };

    public static bool IsPelvitix3FamilyDecriptor(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_NRF52_TUNER => true,
        _ => false,
    };

    /// <summary>
    /// DEVICE_IGLA_CON_4 is in both this set and IsIglaCFamilyDevice.
    /// </summary>
    public static bool IsIgla100FamilyDevice(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLA_CON or DEVICE.DEVICE_IGLA_CON_2 or DEVICE.DEVICE_IGLA_CON_4 => true,
        _ => false
    };

    public static bool IsIglaCFamilyDevice(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLA_CON_3 or DEVICE.DEVICE_IGLA_CON_4 or DEVICE.DEVICE_IGLA_X_SILVER_KPDR => true,
        _ => false
    };

    public static bool IsAutostartFDFamilyDevice(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_AUTOSTART_FD_PLATFORM_X => true,
        _ => false
    };

    /// <summary>
    /// Union of three family checks, true for the five FD Platform X types. The three sets do not
    /// overlap, so the short-circuit order does not change the result.
    /// </summary>
    public static bool IsFDPlatformFamilyDevice(this DeviceTypeIdentity self) => self.IsIglaFDPlatformFamilyDevice() || self.IsIglaAlarmFDPlatformFamilyDevice() || self.IsAutostartFDFamilyDevice();

    public static bool IsIglaFDPlatformFamilyDevice(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLAM_FD_PLATFORM_X or DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X => true,
        _ => false
    };

    public static bool IsIglaAlarmFDPlatformFamilyDevice(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_IGLA_FD_PLATFORM_X or DEVICE.DEVICE_IGLAX_DUAL_FD_PLATFORM_X_ALARM => true,
        _ => false
    };

    /// <summary>
    /// Only the three NRF-only types map to a server code, and any other type throws
    /// InvalidOperationException. Callers must therefore check IsDeviceNRFOnly first.
    /// </summary>
    public static DEST_CODE NRFDeviceTypeToServerCode(this DeviceTypeIdentity self) => self.DeviceType switch
    {
        DEVICE.DEVICE_NRF52_IGLA => DEST_CODE.DEST_NRF52_IGLA,
        DEVICE.DEVICE_NRF52_IGLA_ONLY => DEST_CODE.DEST_NRF52_IGLA_ONLY,
        DEVICE.DEVICE_NRF52_TUNER => DEST_CODE.DEST_NRF52_TUNER,
        _ => throw new InvalidOperationException()
    };
    /// <summary>
    /// True only when IsNRF52Device holds and the type is in none of the Zond, Igla 100 or Igla C
    /// sets. For example, DEVICE_IGLA_CON_3 gets false even if DeviceTypeRoutine counts it as
    /// NRF52.
    /// </summary>
    public static bool CanShowSerialNumber(this DeviceTypeIdentity deviceType)
    {
        var isNRF52 = deviceType.IsNRF52Device();
        var isZond = deviceType.IsZondFamilyDecriptor();
        var isIgla100 = deviceType.IsIgla100FamilyDevice();
        var isIglaC = deviceType.IsIglaCFamilyDevice();
        var answer = isNRF52 && !(isZond || isIgla100 || isIglaC);
        return answer;
    }

    /// <summary>
    /// Bootloader mode and non-configurable types always return false, before any version is read.
    /// NRF-only types are judged by the stm version alone: DEVICE_NRF52_IGLA needs 1.1, the others
    /// need 1.0. Pelvitix, Autostart and KeylessBlock need both chips at their minimums, e.g. Pelvitix
    /// with stm 3.13 but nrf 7.0 is refused. The families listed after those are allowed at any
    /// version. Every remaining type needs nrf 7.1 or newer, and stm is ignored for them.
    /// </summary>
    public static bool IsSettingsFeatureSupported(this DeviceTypeIdentity self, bool bootloaderMode, FirmwareNumericVersion stm, FirmwareNumericVersion nrf)
    {
        if(bootloaderMode)
            return false;

        if(!self.IsConfigurableDevice())
            return false;

        if(self.IsDeviceNRFOnly())
        {
            if(self.IsDeviceType(DEVICE.DEVICE_NRF52_IGLA))
                return stm >= (1, 1);

            return stm.GreatherOrEqualsTo(1, 0);
        }
        if(self.IsDeviceType(DEVICE.DEVICE_PELVITIX_V3_IGLA, DEVICE.DEVICE_PELVITIX_V3_IGLA_CONF))
        {
            var canConfigure1 = stm >= (3, 13);
            var canConfigure2 = nrf >= (7, 1);
            return canConfigure1 && canConfigure2;
        }

        if(self.IsAutostartFamilyDescriptor())
        {
            var canConfigure1 = stm.GreatherOrEqualsTo(1, 3);
            var canConfigure2 = nrf.GreatherOrEqualsTo(6, 1);
            return canConfigure1 && canConfigure2;
        }

        if(self.IsKeylessBlockFamilyDescriptor())
        {
            var canConfigure1 = stm.GreatherOrEqualsTo(3, 5);
            var canConfigure2 = nrf.GreatherOrEqualsTo(7, 1);
            return canConfigure1 && canConfigure2;
        }

        if(self.IsZondFamilyDecriptor())
            return true;

        if(self.IsIglaXDevice())
            return true;

        if(self.IsIglaMFamilyDescriptor())
            return true;

        if(self.IsIglaSlaveFamilyDescriptor())
            return true;

        if(self.IsDeviceType(DEVICE.DEVICE_ACTIVE_MODULE_2))
            return true;

        // Reached by types such as DEVICE_6_BUTTON, DEVICE_IGLAPRO, DEVICE_COMFORT, DEVICE_IGLA
        // and DEVICE_IGLA_CON. It is also reached by the five FD Platform X types,
        // DEVICE_AUTOSTART_FD_PLATFORM_X and DEVICE_IGLA_X_SILVER_KPDR, because none of them match
        // the family checks above.
        return nrf.GreatherOrEqualsTo(7, 1);
    }

    /// <summary>
    /// Applies the same steps as IsSettingsFeatureSupported, in the same order and with the same
    /// version minimums. A change to one is not reflected in the other unless it is made in both.
    /// </summary>
    public static bool IsAdvancedOptionsFeatureSupported(this DeviceTypeIdentity self, bool bootloaderMode, FirmwareNumericVersion stm, FirmwareNumericVersion nrf)
    {
        if(bootloaderMode)
            return false;

        if(!self.IsConfigurableDevice())
            return false;

        if(self.IsDeviceNRFOnly())
        {
            if(self.IsDeviceType(DEVICE.DEVICE_NRF52_IGLA))
                return stm >= (1, 1);

            return stm.GreatherOrEqualsTo(1, 0);
        }
        if(self.IsDeviceType(DEVICE.DEVICE_PELVITIX_V3_IGLA, DEVICE.DEVICE_PELVITIX_V3_IGLA_CONF))
        {
            var canConfigure1 = stm >= (3, 13);
            var canConfigure2 = nrf >= (7, 1);
            return canConfigure1 && canConfigure2;
        }

        if(self.IsAutostartFamilyDescriptor())
        {
            var canConfigure1 = stm.GreatherOrEqualsTo(1, 3);
            var canConfigure2 = nrf.GreatherOrEqualsTo(6, 1);
            return canConfigure1 && canConfigure2;
        }

        if(self.IsKeylessBlockFamilyDescriptor())
        {
            var canConfigure1 = stm.GreatherOrEqualsTo(3, 5);
            var canConfigure2 = nrf.GreatherOrEqualsTo(7, 1);
            return canConfigure1 && canConfigure2;
        }

        if(self.IsZondFamilyDecriptor())
            return true;

        if(self.IsIglaXDevice())
            return true;

        if(self.IsIglaMFamilyDescriptor())
            return true;

        if(self.IsIglaSlaveFamilyDescriptor())
            return true;

        if(self.IsDeviceType(DEVICE.DEVICE_ACTIVE_MODULE_2))
            return true;

        return nrf.GreatherOrEqualsTo(7, 1);
    }

    /// <summary>
    /// Unlike the two checks above, this one does not consult IsConfigurableDevice. Any type
    /// outside the two rules below, configurable or not, gets true.
    /// </summary>
    public static bool IsSettingsResetSupported(this DeviceTypeIdentity self, bool bootloaderMode, FirmwareNumericVersion stm, FirmwareNumericVersion nrf)
    {
        if(bootloaderMode)
            return false;

        // Only DEVICE_NRF52_IGLA is version-gated here and needs stm 1.1 or newer. The other
        // NRF-only types fall through to the final true.
        if(self.IsDeviceNRFOnly() && self.IsDeviceType(DEVICE.DEVICE_NRF52_IGLA))
            return stm >= (1, 1);

        // Both conditions must hold, so a Silver type that IsNRF52Device rejects still gets true.
        if(self.IsIglaSilverFamilyDescriptor() && self.IsNRF52Device())
            return false;

        return true;
    }

    /// <summary>
    /// No version is involved. True for DEVICE_AUTOSTART, the three Igla X types and
    /// DEVICE_AUTOSTART_FD_PLATFORM_X, which is tested directly because the Autostart family holds
    /// only DEVICE_AUTOSTART.
    /// </summary>
    public static bool IsKeyCalculationFeatureSupported(this DeviceTypeIdentity self, bool bootloaderMode)
    {
        if(bootloaderMode)
            return false;

        var isAutostartDevice = self.IsAutostartFamilyDescriptor();
        var isIglaXDevice = self.IsIglaXDevice();
        var isIglaXFDDevice = self.IsDeviceType(DEVICE.DEVICE_AUTOSTART_FD_PLATFORM_X);

        var isSupported = isAutostartDevice || isIglaXDevice || isIglaXFDDevice;
        return isSupported;
    }

    /// <summary>
    /// DEVICE_AUTOSTART and the three NRF-only types get false. Every other type gets true,
    /// including DEVICE_AUTOSTART_FD_PLATFORM_X and types that IsConfigurableDevice rejects.
    /// </summary>
    public static bool IsKeyCalculationLearningModeFeatureSupported(this DeviceTypeIdentity self, bool bootloaderMode)
    {
        if(bootloaderMode)
            return false;

        if(self.IsDeviceNRFOnly())
            return false;

        var isAutostartDevice = self.IsAutostartFamilyDescriptor();
        var isSupported = !isAutostartDevice;
        return isSupported;
    }

    /// <summary>
    /// Refuses only DEVICE_ACTIVE_MODULE_2 and DEVICE_NRF52_IGLA. There is no bootloader or version
    /// check, so every other type, including the other NRF-only ones, gets true.
    /// </summary>
    public static bool IsServiceModeFeatureSupported(this DeviceTypeIdentity self)
    {
        if(self.IsDeviceType(DEVICE.DEVICE_ACTIVE_MODULE_2))
            return false;

        if(self.IsDeviceType(DEVICE.DEVICE_NRF52_IGLA))
            return false;

        return true;
    }

    /// <summary>
    /// For example, DEVICE_IGLAX at 2.0 gets true from the Platform X rule, while DEVICE_IGLA at
    /// 2.0 gets false because it needs 3.11. A Platform X type at 0.9 fails the 1.0 test, then
    /// fails the 3.11 test, so it also gets false.
    /// </summary>
    public static bool IsRunResetAllSettingsFeatureSupported(this DeviceTypeIdentity self, FirmwareNumericVersion? version)
    {
        // Null and InvalidVersion both leave no usable version, so the feature is refused before
        // any type rule runs.
        if(version is null)
            return false;

        if(version == FirmwareNumericVersion.InvalidVersion)
            return false;

        if(self.IsDeviceNRFOnly())
        {
            if(self.IsDeviceType(DEVICE.DEVICE_NRF52_IGLA))
                return version >= (1, 1);

            return version.GreatherOrEqualsTo(1, 0);
        }

        if(self.IsPlatformXDevice() && version.GreatherOrEqualsTo(1, 0))
            return true;

        return version.GreatherOrEqualsTo(3, 11);
    }

    /// <summary>
    /// Any matching exclusion refuses, and each one returns false, so their order among themselves
    /// does not change the result. IsPanicButtonFeatureSupported repeats this list exactly.
    /// </summary>
    public static bool IsLearningModeFeatureSupported(this DeviceTypeIdentity self)
    {
        if(self.IsKeylessBlockFamilyDescriptor())
            return false;

        if(self.IsAutostartFamilyDescriptor())
            return false;

        if(self.IsZondFamilyDecriptor())
            return false;

        if(self.IsPlatformXDevice())
            return false;

        if(self.IsPelvitixLegacyFamilyDecriptor())
            return false;

        if(self.IsDeviceType(DEVICE.DEVICE_ACTIVE_MODULE_2))
            return false;

        if(self.IsDeviceNRFOnly())
            return false;

        if(self.IsIglaSilverFamilyDescriptor() && self.IsNRF52Device())
            return false;

        return true;
    }

    /// <summary>
    /// Same eight refusals, in the same order, as IsLearningModeFeatureSupported. Only types
    /// outside all of them, such as DEVICE_IGLA or DEVICE_IGLAPRO, get true.
    /// </summary>
    public static bool IsPanicButtonFeatureSupported(this DeviceTypeIdentity self)
    {
        if(self.IsKeylessBlockFamilyDescriptor())
            return false;

        if(self.IsAutostartFamilyDescriptor())
            return false;

        if(self.IsZondFamilyDecriptor())
            return false;

        if(self.IsPlatformXDevice())
            return false;

        if(self.IsPelvitixLegacyFamilyDecriptor())
            return false;

        if(self.IsDeviceType(DEVICE.DEVICE_ACTIVE_MODULE_2))
            return false;

        if(self.IsDeviceNRFOnly())
            return false;

        if(self.IsIglaSilverFamilyDescriptor() && self.IsNRF52Device())
            return false;

        return true;
    }

    public static bool IsKeyFobsPairingFeatureSupported(this DeviceTypeIdentity self)
    {
        // DEVICE_NRF52_TUNER is accepted before the NRF-only refusal, which would otherwise catch
        // it. Swapping these two checks would turn the feature off for it.
        if(self.IsDeviceType(DEVICE.DEVICE_NRF52_TUNER))
            return true;

        if(self.IsDeviceNRFOnly())
            return false;

        // Starts from false and ORs in each unsupported set, so membership in any one of them
        // refuses the type.
        var isUnsupported = false;
        isUnsupported |= self.IsZondFamilyDecriptor();
        isUnsupported |= self.IsAutostartFamilyDescriptor();
        isUnsupported |= self.IsIglaMFamilyDescriptor();
        isUnsupported |= self.IsDeviceType(DEVICE.DEVICE_ACTIVE_MODULE_2);
        isUnsupported |= self.IsDeviceType(DEVICE.DEVICE_TOR_BT_3);
        var isSupported = !isUnsupported;
        return isSupported;
    }

    /// <summary>
    /// Two NRF-only types are refused outright. DEVICE_NRF52_TUNER passes on to
    /// IsModernPairingFeatureSupported and, if accepted there, is in none of the three families
    /// excluded at the end.
    /// </summary>
    public static bool IsPhonesPairingFeatureSupported(this DeviceTypeIdentity self, FirmwareNumericVersion nrfVersion)
    {
        if(self.IsDeviceType(DEVICE.DEVICE_NRF52_IGLA_ONLY))
            return false;

        if(self.IsDeviceType(DEVICE.DEVICE_NRF52_IGLA))
            return false;

        if(!self.IsModernPairingFeatureSupported(nrfVersion))
            return false;

        return !self.IsAutostartFamilyDescriptor() && !self.IsZondFamilyDecriptor() && !self.IsIglaMFamilyDescriptor();
    }

    public static bool IsModernPairingFeatureSupported(this DeviceTypeIdentity self, FirmwareNumericVersion nrfVersion)
    {
        if(self.IsDeviceType(DEVICE.DEVICE_ACTIVE_MODULE_2))
            return false;

        if(self.IsDeviceType(DEVICE.DEVICE_NRF52_IGLA))
            return false;

        if(self.IsDeviceType(DEVICE.DEVICE_NRF52_IGLA_ONLY))
            return false;

        if(self.IsDeviceType(DEVICE.DEVICE_TOR_BT_3))
            return false;

        // After the four refusals above, the only NRF-only type left is DEVICE_NRF52_TUNER, so
        // these two checks decide it alone: true at nrf 1.0 or newer, false below.
        if(self.IsDeviceNRFOnly() && nrfVersion.GreatherOrEqualsTo(1, 0))
            return true;

        if(self.IsDeviceNRFOnly())
            return false;

        if(self.IsIglaXDevice())
            return true;

        // Igla X types already passed at any version. Every other type needs nrf 7.9, so
        // DEVICE_IGLA at 7.8 gets false and at 7.9 gets true.
        return nrfVersion >= (7, 9);
    }

    public static bool IsUserWarningButtonFeatureSupported(this DeviceTypeIdentity self, FirmwareNumericVersion stmVersion)
    {
        // Checked before the NRF-only and version tests, so DEVICE_HIGLAOT, DEVICE_GB72 and
        // DEVICE_TOR_BT get the feature at any stm version.
        if(self.IsIglaMFamilyDescriptor())
            return true;

        if(self.IsDeviceNRFOnly())
            return false;

        // Every type reaching this point needs stm 3.9 or newer before the family refusals are
        // considered. DEVICE_IGLA at 3.8 is refused here; at 3.9 it reaches the final true.
        if(!stmVersion.GreatherOrEqualsTo(3, 9))
            return false;

        if(self.IsAutostartFamilyDescriptor())
            return false;

        if(self.IsIglaXDevice())
            return false;

        if(self.IsZondFamilyDecriptor())
            return false;

        if(self.IsKeylessBlockFamilyDescriptor())
            return false;

        if(self.IsDeviceType(DEVICE.DEVICE_ACTIVE_MODULE_2))
            return false;

        if(self.IsIglaSilverFamilyDescriptor() && self.IsNRF52Device())
            return false;

        return true;
    }

    /// <summary>
    /// Two gates: DeviceTypeRoutine must report an NRF chip, and nrf must be 8.0 or newer. A device
    /// at 7.9 is refused.
    /// </summary>
    public static bool IsDFUModeSupported(this DeviceTypeIdentity self, FirmwareNumericVersion nrfVersion)
    {
        if(!self.HasNRFOnDevice())
            return false;

        if(nrfVersion < (8, 0))
            return false;

        return true;
    }

    public static bool IsSirenPairingSupported(this DeviceTypeIdentity self, FirmwareNumericVersion nrfVersion, FirmwareNumericVersion stmVersion)
    {
        if(self.IsDeviceNRFOnly())
            return false;

        if(nrfVersion < (8, 1))
            return false;

        // Platform X types are accepted from stm 2.3, ahead of the 3.11 floor that every other
        // type must meet. A Platform X type below 2.3 falls through and is refused by that floor.
        if(self.IsPlatformXDevice() && stmVersion >= (2, 3))
            return true;

        if(stmVersion < (3, 11))
            return false;

        // Slave family types pass at stm 3.11, with nrf 8.1 already required above.
        if(self.IsIglaSlaveFamilyDescriptor())
            return true;

        // DEVICE_IGLAPRO, DEVICE_IGLA_CON and DEVICE_IGLA_CON_3 need the later three-part minimum
        // 3.12.2. DEVICE_IGLAPRO at 3.12.0 ends in false; at 3.12.2 with nrf 8.1 it gets true.
        if(stmVersion >= (3, 12, 2))
        {
            if(self.IsDeviceType(DEVICE.DEVICE_IGLAPRO))
                return true;

            if(self.IsDeviceType(DEVICE.DEVICE_IGLA_CON, DEVICE.DEVICE_IGLA_CON_3))
                return true;
        }

        // All other types, such as DEVICE_IGLA_CON_2, are refused whatever their versions.
        return false;
    }

    /// <summary>
    /// Only DEVICE_ACTIVE_MODULE, DEVICE_IGLA_SLAVE and DEVICE_IGLAPRO can get true. Each also
    /// needs nrf 8.1 or newer and stm 3.11 or newer.
    /// </summary>
    public static bool IsTorBtPairingSupported(this DeviceTypeIdentity self, FirmwareNumericVersion nrfVersion, FirmwareNumericVersion stmVersion)
    {
        if(self.IsDeviceNRFOnly())
            return false;

        if(nrfVersion < (8, 1))
            return false;

        if(stmVersion < (3, 11))
            return false;

        if(self.IsDeviceType(DEVICE.DEVICE_ACTIVE_MODULE))
            return true;

        if(self.IsDeviceType(DEVICE.DEVICE_IGLA_SLAVE))
            return true;

        if(self.IsDeviceType(DEVICE.DEVICE_IGLAPRO))
            return true;

        return false;
    }

    /// <summary>
    /// Only DEVICE_IGLAX qualifies, from stm 2.4. DEVICE_IGLAX_2 and DEVICE_IGLA_X_SILVER get false
    /// even though other checks treat them as Igla X types.
    /// </summary>
    public static bool IsAlternativeServiceButtonSupported(this DeviceTypeIdentity self, FirmwareNumericVersion nrfVersion, FirmwareNumericVersion stmVersion)
    {
        if(!self.IsDeviceType(DEVICE.DEVICE_IGLAX))
            return false;

        return stmVersion >= (2, 4);
    }
}
