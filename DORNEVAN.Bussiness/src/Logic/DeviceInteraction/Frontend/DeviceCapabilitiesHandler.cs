/*
 * Answers the capabilities query for whichever device the connection manager currently holds a
 * session with. The handler reads the device type, the bootloader flag and the two firmware
 * versions once. It then runs a series of static predicates, each combining family membership,
 * specific device types and minimum versions, and ORs the matching bits into two flag sets. Basic
 * and advanced-option capabilities are built separately, and every advanced-option check runs only
 * after the advanced-options gate passes. No state is kept between queries; each call re-reads the
 * current device.
 */
using System.Diagnostics.CodeAnalysis;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Mediator;
using Author.GlobalConf;
using IglaLib;
using Microsoft.Extensions.Logging;
using DeviceTypeIdentity = DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceTypeIdentity;
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

internal sealed class DeviceCapabilitiesHandler : IQueryHandler<DeviceCapabilitiesRequest, Result<DeviceCapabilitiesResponse>>
{
    private readonly IglaConnectionManager connectionManager;
    private readonly ILogger<DeviceCapabilitiesHandler> logger;

    public DeviceCapabilitiesHandler(IglaConnectionManager connectionManager, ILogger<DeviceCapabilitiesHandler> logger)
    {
        // Both dependencies are required; a null argument fails at construction rather than at the
        // first query.
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// The request carries no data and the cancellation token is not used; EvaluateCapabilities has
    /// no awaits, so the result exists before this method returns.
    /// </summary>
    public ValueTask<Result<DeviceCapabilitiesResponse>> HandleAsync([NotNull] DeviceCapabilitiesRequest request,
                                                                     CancellationToken ct = default)
    {
        return EvaluateCapabilities();
    }

    private ValueTask<Result<DeviceCapabilitiesResponse>> EvaluateCapabilities()
    {
        // A failed session lookup ends the query with an InvalidOperation result instead of an
        // exception, so callers must check the Result.
        var sessionResult = connectionManager.SessionFromCurrentDevice();

        if (!sessionResult)
        {
            return Result.InvalidOperation<DeviceCapabilitiesResponse>(
                "Unable to get currently usable device; no device presented");
        }

        // Each property value is read once here, and the same values feed every predicate below.
        var device = sessionResult.Value.Device;
        var deviceType = device.NRFDeviceType;
        var bootloader = device.BootloaderModeProperty.Value;
        var nrfVersion = device.NRFVersionProperty.Value;
        var stmVersion = device.STMVersionProperty.Value;

        var caps = DeviceCaps.NoCaps;
        var advancedCaps = DeviceAdvancedOptionsCaps.NoCaps;
        // Computed up front but applied after the basic flags; when it is false, advancedCaps
        // stays NoCaps and the AdvancedOptions bit is not set.
        var advancedOptionsSupported = IsAdvancedOptionsFeatureSupported(deviceType, bootloader, stmVersion, nrfVersion);

        if (IsSettingsFeatureSupported(deviceType, bootloader, stmVersion, nrfVersion))
        {
            logger?.ZeroLogDebug("Caps: supports settings management");
            caps |= DeviceCaps.Settings;
        }

        // The learning-mode bit is considered only when key calculation passes. Key calculation
        // needs the autostart or IglaX family, and the learning-mode check rejects autostart. So
        // only IglaX family devices that are not NRF-only can get both bits.
        if (IsKeyCalculationFeatureSupported(deviceType, bootloader))
        {
            logger?.ZeroLogDebug("Caps: autostart options");
            caps |= DeviceCaps.KeyCalculation;

            if (IsKeyCalculationLearningModeFeatureSupported(deviceType, bootloader))
            {
                logger?.ZeroLogDebug("Caps: autostart key learning mode support");
                caps |= DeviceCaps.KeyCalculationLearningMode;
            }
        }

        // Every advanced-option check below sits behind this gate. In bootloader mode or on a
        // non-configurable device none of them runs, so the bootloader test inside
        // IsSettingsResetSupported never receives true from here.
        if (advancedOptionsSupported)
        {
            logger?.ZeroLogDebug("Caps: supports advanced settings management");
            caps |= DeviceCaps.AdvancedOptions;

            if (IsSettingsResetSupported(deviceType, bootloader))
            {
                logger?.ZeroLogDebug("Caps: supports settings reset");
                advancedCaps |= DeviceAdvancedOptionsCaps.ResetUserSettings;
            }

            if (IsKeyFobsPairingFeatureSupported(deviceType))
            {
                logger?.ZeroLogDebug("Caps: supports key fobs pairing");
                advancedCaps |= DeviceAdvancedOptionsCaps.KeyFobsPairing;
            }

            if (IsServiceModeFeatureSupported(deviceType))
            {
                logger?.ZeroLogDebug("Caps: supports service mode");
                advancedCaps |= DeviceAdvancedOptionsCaps.ServiceMode;
            }

            if (IsRunResetAllSettingsFeatureSupported(deviceType, stmVersion))
            {
                logger?.ZeroLogDebug("Caps: supports reset to default");
                advancedCaps |= DeviceAdvancedOptionsCaps.ResetAllSettings;
            }

            if (IsLearningModeFeatureSupported(deviceType))
            {
                logger?.ZeroLogDebug("Caps: supports ignore button learning");
                advancedCaps |= DeviceAdvancedOptionsCaps.LearningMode;
            }

            if (IsPanicButtonFeatureSupported(deviceType))
            {
                logger?.ZeroLogDebug("Caps: supports panic button learning");
                advancedCaps |= DeviceAdvancedOptionsCaps.PanicButton;
            }

            if (IsPhonesPairingFeatureSupported(deviceType, nrfVersion))
            {
                logger?.ZeroLogDebug("Caps: supports phones pairing");
                advancedCaps |= DeviceAdvancedOptionsCaps.PhonesPairing;
            }

            if (IsUserWarningButtonFeatureSupported(deviceType, stmVersion))
            {
                logger?.ZeroLogDebug("Caps: supports user warning button learning");
                advancedCaps |= DeviceAdvancedOptionsCaps.UserWarningButton;
            }

            if (IsModernPairingFeatureSupported(deviceType, nrfVersion))
            {
                logger?.ZeroLogDebug("Caps: supports key fobs and phones separate mode");
                advancedCaps |= DeviceAdvancedOptionsCaps.ModernPairinig;
            }

            if (IsDFUModeSupported(deviceType, nrfVersion))
            {
                logger?.ZeroLogDebug("Caps: supports switch to DFU mode");
                advancedCaps |= DeviceAdvancedOptionsCaps.DFUMode;
            }

            // Unlike the checks above, these two add their flags without a debug log line.
            if (IsSirenPairingSupported(deviceType, nrfVersion, stmVersion))
            {
                advancedCaps |= DeviceAdvancedOptionsCaps.SirenPairing;
            }
                
            if (IsTorBtPairingSupported(deviceType, nrfVersion, stmVersion))
            {
                advancedCaps |= DeviceAdvancedOptionsCaps.TorBtPairing;
            }
        }

        // Reaching this point always yields Ok, even when both flag sets are NoCaps; the only
        // failure path is a missing device session.
        var response = new DeviceCapabilitiesResponse(caps, advancedCaps);
        return Result.Ok(response);
    }

    /// <summary>
    /// Refuses bootloader mode, non-configurable devices and nRF_MINI_S. NRF-only types are decided
    /// by the stm value alone reaching 1.0. The autostart and keyless-block families need both
    /// versions at their own minimums, and the listed families and MINI_IGLA_S_INTER pass outright.
    /// Branch order matters because the first match returns.
    /// </summary>
    private static bool IsSettingsFeatureSupported(DeviceTypeIdentity device, bool bootloaderMode,
        FirmwareNumericVersion stm, FirmwareNumericVersion nrf)
    {
        if (bootloaderMode)
            return false;

        if (!device.IsConfigurableDevice())
            return false;

        if (device.IsDeviceType(DEVICE.DEVICE_nRF_MINI_S))
            return false;

        if (device.DeviceType.isNRFOnlyDevice())
            return stm.GreatherOrEqualsTo(1, 0);

        if (device.IsAutostartFamilyDescriptor())
        {
            // Both versions must qualify: stm 1.3 with nrf 6.0 returns false, stm 1.3 with nrf 6.1
            // returns true.
            var stmVersionQualified = stm.GreatherOrEqualsTo(1, 3);
            var nrfVersionAccepted = nrf.GreatherOrEqualsTo(6, 1);
            return stmVersionQualified && nrfVersionAccepted;
        }

        if (device.IsKeylessBlockFamilyDescriptor())
        {
            var stmVersionQualified = stm.GreatherOrEqualsTo(3, 5);
            var nrfVersionAccepted = nrf.GreatherOrEqualsTo(7, 1);
            return stmVersionQualified && nrfVersionAccepted;
        }

        if (device.IsZondFamilyDecriptor())
            return true;

        if (device.IsIglaXFamilyDescriptor())
            return true;

        if (device.IsIglaMFamilyDescriptor())
            return true;

        if (device.IsIglaSlaveFamilyDescriptor())
            return true;

        if (device.IsDeviceType(DEVICE.DEVICE_MINI_IGLA_S_INTER))
            return true;

        // Fallback for any configurable device not matched above: nrf 7.0 fails, 7.1 passes.
        return nrf.GreatherOrEqualsTo(7, 1);
    }

    /// <summary>
    /// Same rules as IsSettingsFeatureSupported except that nRF_MINI_S is not refused, so for that
    /// type the two results can differ.
    /// </summary>
    private static bool IsAdvancedOptionsFeatureSupported(DeviceTypeIdentity device, bool bootloaderMode,
        FirmwareNumericVersion stm, FirmwareNumericVersion nrf)
    {
        if (bootloaderMode)
            return false;

        if (!device.IsConfigurableDevice())
            return false;

        if (device.DeviceType.isNRFOnlyDevice())
            return stm.GreatherOrEqualsTo(1, 0);

        if (device.IsAutostartFamilyDescriptor())
        {
            var stmVersionQualified = stm.GreatherOrEqualsTo(1, 3);
            var nrfVersionAccepted = nrf.GreatherOrEqualsTo(6, 1);
            return stmVersionQualified && nrfVersionAccepted;
        }

        if (device.IsKeylessBlockFamilyDescriptor())
        {
            var stmVersionQualified = stm.GreatherOrEqualsTo(3, 5);
            var nrfVersionAccepted = nrf.GreatherOrEqualsTo(7, 1);
            return stmVersionQualified && nrfVersionAccepted;
        }

        if (device.IsZondFamilyDecriptor())
            return true;

        if (device.IsIglaXFamilyDescriptor())
            return true;

        if (device.IsIglaMFamilyDescriptor())
            return true;

        if (device.IsIglaSlaveFamilyDescriptor())
            return true;

        if (device.IsDeviceType(DEVICE.DEVICE_MINI_IGLA_S_INTER))
            return true;

        // Same fallback as the settings check: nrf 7.1 or newer for any configurable device not
        // matched above.
        return nrf.GreatherOrEqualsTo(7, 1);
    }

    /// <summary>
    /// The bootloader test repeats the advanced-options gate; the IglaSilver family is refused only
    /// when it is also an NRF52 device.
    /// </summary>
    private static bool IsSettingsResetSupported(DeviceTypeIdentity device, bool bootloaderMode)
    {
        if (bootloaderMode)
            return false;

        if (device.DeviceType == DEVICE.DEVICE_nRF_MINI_S)
            return false;
        if (device.IsIglaSilverFamilyDescriptor() && device.IsNRF52Device())
            return false;

        return true;
    }

    /// <summary>
    /// Limited to the autostart and IglaX families outside bootloader mode; firmware versions play
    /// no part.
    /// </summary>
    private static bool IsKeyCalculationFeatureSupported(DeviceTypeIdentity device, bool bootloaderMode)
    {
        if (bootloaderMode)
            return false;

        return device.IsAutostartFamilyDescriptor() || device.IsIglaXFamilyDescriptor();
    }

    /// <summary>
    /// Called only after key calculation passes, so within the handler this narrows that result to
    /// IglaX family devices that are not NRF-only.
    /// </summary>
    private static bool IsKeyCalculationLearningModeFeatureSupported(DeviceTypeIdentity device, bool bootloaderMode)
    {
        if (bootloaderMode)
            return false;

        if (device.DeviceType.isNRFOnlyDevice())
            return false;

        if (device.IsAutostartFamilyDescriptor())
            return false;

        return true;
    }

    /// <summary>
    /// Allowed for every type except the two named here; firmware versions are not checked.
    /// </summary>
    private static bool IsServiceModeFeatureSupported(DeviceTypeIdentity deviceType)
    {
        if (deviceType.IsDeviceType(DEVICE.DEVICE_MINI_IGLA_S_INTER))
            return false;
        if (deviceType.IsDeviceType(DEVICE.DEVICE_nRF_MINI_S))
            return false;

        return true;
    }

    /// <summary>
    /// Receives the stm version. A null or InvalidVersion value refuses the feature before any type
    /// test. NRF-only types and platform X devices need 1.0, and all others need 3.11, so stm 2.0
    /// on such a device returns false.
    /// </summary>
    private static bool IsRunResetAllSettingsFeatureSupported(DeviceTypeIdentity deviceType,
        FirmwareNumericVersion version)
    {
        if (version == null || version == FirmwareNumericVersion.InvalidVersion)
            return false;

        if (deviceType.DeviceType == DEVICE.DEVICE_nRF_MINI_S)
            return false;

        if (deviceType.DeviceType.isNRFOnlyDevice())
            return version.GreatherOrEqualsTo(1, 0);

        if (deviceType.IsPlatformXDevice() && version.GreatherOrEqualsTo(1, 0))
            return true;

        return version.GreatherOrEqualsTo(3, 11);
    }

    /// <summary>
    /// A deny list: the first matching family or type refuses the feature, and any device no check
    /// catches is accepted.
    /// </summary>
    private static bool IsLearningModeFeatureSupported(DeviceTypeIdentity identity)
    {
        if (identity.IsKeylessBlockFamilyDescriptor())
            return false;

        if (identity.IsAutostartFamilyDescriptor())
            return false;

        if (identity.IsZondFamilyDecriptor())
            return false;

        if (identity.IsPlatformXDevice())
            return false;

        if (identity.IsPelvitixLegacyFamilyDecriptor())
            return false;

        if (identity.IsDeviceType(DEVICE.DEVICE_MINI_IGLA_S_INTER))
            return false;

        if (identity.DeviceType.isNRFOnlyDevice())
            return false;

        if (identity.IsIglaSilverFamilyDescriptor() && identity.IsNRF52Device())
            return false;

        return true;
    }

    /// <summary>
    /// Same deny list as IsLearningModeFeatureSupported, so the LearningMode and PanicButton flags
    /// are always set or cleared together.
    /// </summary>
    private static bool IsPanicButtonFeatureSupported(DeviceTypeIdentity identity)
    {
        if (identity.IsKeylessBlockFamilyDescriptor())
            return false;

        if (identity.IsAutostartFamilyDescriptor())
            return false;

        if (identity.IsZondFamilyDecriptor())
            return false;

        if (identity.IsPlatformXDevice())
            return false;

        if (identity.IsPelvitixLegacyFamilyDecriptor())
            return false;

        if (identity.IsDeviceType(DEVICE.DEVICE_MINI_IGLA_S_INTER))
            return false;

        if (identity.DeviceType.isNRFOnlyDevice())
            return false;

        if (identity.IsIglaSilverFamilyDescriptor() && identity.IsNRF52Device())
            return false;

        return true;
    }

    /// <summary>
    /// IGLA_NANO_IR is accepted before the NRF-only test, so that test never applies to it. Other
    /// NRF-only types are refused, and the rest pass unless they fall in one of the five excluded
    /// groups.
    /// </summary>
    private static bool IsKeyFobsPairingFeatureSupported(DeviceTypeIdentity identity)
    {
        if (identity.DeviceType == DEVICE.DEVICE_IGLA_NANO_IR)
            return true;

        if (identity.DeviceType.isNRFOnlyDevice())
            return false;

        var valid = !identity.IsZondFamilyDecriptor();
        var valid2 = !identity.IsAutostartFamilyDescriptor();
        var valid3 = !identity.IsIglaMFamilyDescriptor();
        var valid4 = !identity.IsDeviceType(DEVICE.DEVICE_MINI_IGLA_S_INTER);
        var valid5 = !identity.IsDeviceType(DEVICE.DEVICE_IGLA_X2_MINI);

        return valid && valid2 && valid3 && valid4 && valid5;
    }

    /// <summary>
    /// Requires modern pairing, so every type or version refused there is refused here too; the
    /// autostart, Zond and IglaM families are also refused.
    /// </summary>
    private static bool IsPhonesPairingFeatureSupported(DeviceTypeIdentity identity, FirmwareNumericVersion nrfVersion)
    {
        if (identity.IsDeviceType(DEVICE.DEVICE_nRF_MINI_S))
            return false;

        if (identity.IsDeviceType(DEVICE.DEVICE_GAMMA_X))
            return false;

        var modernPairing = IsModernPairingFeatureSupported(identity, nrfVersion);
        var valid1 = !identity.IsAutostartFamilyDescriptor();
        var valid2 = !identity.IsZondFamilyDecriptor();
        var valid3 = !identity.IsIglaMFamilyDescriptor();

        return modernPairing && valid1 && valid2 && valid3;
    }

    /// <summary>
    /// NRF-only types pass from nrf 1.0 and are otherwise refused, and the IglaX family passes at
    /// any version. Everything else needs nrf 7.9 or newer through the tuple comparison, so 7.8
    /// fails.
    /// </summary>
    private static bool IsModernPairingFeatureSupported(DeviceTypeIdentity identity, FirmwareNumericVersion nrfVersion)
    {
        if (identity.IsDeviceType(DEVICE.DEVICE_MINI_IGLA_S_INTER))
            return false;

        if (identity.IsDeviceType(DEVICE.DEVICE_nRF_MINI_S))
            return false;

        if (identity.IsDeviceType(DEVICE.DEVICE_GAMMA_X))
            return false;

        if (identity.IsDeviceType(DEVICE.DEVICE_IGLA_X2_MINI))
            return false;

        if (identity.DeviceType.isNRFOnlyDevice() && nrfVersion.GreatherOrEqualsTo(1, 0))
            return true;

        if (identity.DeviceType.isNRFOnlyDevice())
            return false;

        if (identity.IsIglaXFamilyDescriptor())
            return true;

        return nrfVersion >= (7, 9);
    }

    /// <summary>
    /// The IglaM family is accepted before any other test, including the version check. Every other
    /// device needs stm 3.9 or newer and must avoid all the listed exclusions.
    /// </summary>
    private static bool IsUserWarningButtonFeatureSupported(DeviceTypeIdentity identity, FirmwareNumericVersion stmVersion)
    {
        if (identity.IsIglaMFamilyDescriptor())
            return true;

        if (identity.IsDeviceType(DEVICE.DEVICE_nRF_MINI_S))
            return false;

        if (identity.IsDeviceType(DEVICE.DEVICE_IGLA_NANO_IR))
            return false;

        if (identity.IsDeviceType(DEVICE.DEVICE_GAMMA_X))
            return false;

        var isRequiredVersion = stmVersion.GreatherOrEqualsTo(3, 9);
        var valid1 = !identity.IsAutostartFamilyDescriptor();
        var valid2 = !identity.IsIglaXFamilyDescriptor();
        var valid3 = !identity.IsZondFamilyDecriptor();
        var valid4 = !identity.IsKeylessBlockFamilyDescriptor();
        var valid5 = !identity.IsDeviceType(DEVICE.DEVICE_MINI_IGLA_S_INTER);
        var valid6 = !identity.DeviceType.isNRFOnlyDevice();
        // Refuses only the combination of IglaSilver family and NRF52 device; either one alone
        // still passes.
        var valid7 = !identity.IsIglaSilverFamilyDescriptor() || !identity.IsNRF52Device();

        return isRequiredVersion && valid1 && valid2 && valid3 && valid4 && valid5 && valid6 && valid7;
    }

    /// <summary>
    /// Needs an nRF chip on the device and nrf firmware 8.0 or newer; the family does not matter.
    /// </summary>
    private static bool IsDFUModeSupported(DeviceTypeIdentity identity, FirmwareNumericVersion nrfVersion)
    {
        return identity.DeviceType.hasNRFOnDevice() && nrfVersion >= (8, 0);
    }

    /// <summary>
    /// Both versions must reach their minimums, nrf 8.1 and stm 3.11, and only the IglaSlave family
    /// is then accepted. For example, nrf 8.0 with stm 3.11 returns false before the family is
    /// checked.
    /// </summary>
    private static bool IsSirenPairingSupported(DeviceTypeIdentity identity, FirmwareNumericVersion nrfVersion, FirmwareNumericVersion stmVersion)
    {
        if (identity.IsDeviceType(DEVICE.DEVICE_nRF_MINI_S))
            return false;
        
        if (identity.IsDeviceType(DEVICE.DEVICE_IGLA_NANO_IR))
            return false;
        
        if (identity.IsDeviceType(DEVICE.DEVICE_GAMMA_X))
            return false;
        
        if (nrfVersion < new ValueTuple<int, int>(8, 1))
            return false;
        
        if (stmVersion < new ValueTuple<int, int>(3, 11))
            return false;
        
        if (identity.IsIglaSlaveFamilyDescriptor())
            return true;
            
        return false;
    }
        
    /// <summary>
    /// Same excluded types and version gates as IsSirenPairingSupported, but it passes three
    /// specific device types instead of a family.
    /// </summary>
    private static bool IsTorBtPairingSupported(DeviceTypeIdentity identity, FirmwareNumericVersion nrfVersion, FirmwareNumericVersion stmVersion)
    {
        if (identity.IsDeviceType(DEVICE.DEVICE_nRF_MINI_S))
            return false;
        
        if (identity.IsDeviceType(DEVICE.DEVICE_IGLA_NANO_IR))
            return false;
        
        if (identity.IsDeviceType(DEVICE.DEVICE_GAMMA_X))
            return false;
        
        if (nrfVersion < new ValueTuple<int, int>(8, 1))
            return false;
        
        if (stmVersion < new ValueTuple<int, int>(3, 11))
            return false;
        
        if (identity.IsDeviceType(DEVICE.DEVICE_Klen_PT))
            return true;
        
        if (identity.IsDeviceType(DEVICE.DEVICE_Rapira_T))
            return true;
        
        if (identity.IsDeviceType(DEVICE.DEVICE_GLONASS_12BTN))
            return true;
            
        return false;
    }
}
