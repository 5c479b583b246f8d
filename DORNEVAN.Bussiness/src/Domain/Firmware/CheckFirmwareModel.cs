/*
 * Immutable firmware check result: the constructor copies each argument into a get-only property,
 * and CreateInvalid supplies a fallback instance when no real result is available.
 */
using Author;

namespace DORNEVAN.Bussiness.Domain.Firmware;

/// <summary>
/// Результат проверки обновление микропрограммы, полученный от облака.
/// </summary>
public class CheckFirmwareModel : BaseCheckFirmwareModel
{
    public bool IsOutdatedFirmware { get; }
    public string Descriptor { get; }
    public string FirmwareVersionDate { get; }
    public string FirmwareVersion { get; }
    public IglaLib.FirmwareNumericVersion NRFMinVersion { get; }
    public IglaLib.FirmwareNumericVersion MinSupportedFlasher { get; }
    /// <summary>
    /// Typed as DEVICE, not as the Firmware.FirmwareType enum of this namespace.
    /// </summary>
    public DEVICE FirmwareType { get; }
    public bool IsSupportedHardwareRevision { get; }

    public CheckFirmwareModel(bool isOutdated, string descriptor, string firmwareVersionDate, string firmwareVersion,
        IglaLib.FirmwareNumericVersion nrfMinVersion,
        IglaLib.FirmwareNumericVersion minSupportedFlasher, DEVICE firmwareType,
        bool isSupportedHardwareRevision)
    {
        IsOutdatedFirmware = isOutdated;
        Descriptor = descriptor;
        FirmwareVersionDate = firmwareVersionDate;
        FirmwareVersion = firmwareVersion;
        NRFMinVersion = nrfMinVersion;
        MinSupportedFlasher = minSupportedFlasher;
        FirmwareType = firmwareType;
        IsSupportedHardwareRevision = isSupportedHardwareRevision;
    }

    /// <summary>
    /// Fallback marked outdated with an unsupported hardware revision, "n/a" text fields, minimum
    /// versions 1.0.0 and the unknown DEVICE marker, so a DeviceTypeIdentity built from
    /// FirmwareType reports IsUnknownDescriptor as true.
    /// </summary>
    public static CheckFirmwareModel CreateInvalid() => new(
        isOutdated: true,
        descriptor: "n/a",
        firmwareVersionDate: "n/a",
        firmwareVersion: "n/a",
        nrfMinVersion: new IglaLib.FirmwareNumericVersion(1, 0, 0),
        minSupportedFlasher: new IglaLib.FirmwareNumericVersion(1, 0, 0),
        firmwareType: DEVICE._FORCE_ENUM_SIZE_INT,
        isSupportedHardwareRevision: false);
}
