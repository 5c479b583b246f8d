using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

/// <summary>
/// Members of IglaLib types that the device protocol calls and IglaLib lacks.
/// </summary>
internal static class IglaLibExtensions
{
    /// <summary>
    /// Separates the device name from the manufactory info (serial) in an NRF51 advertising name:
    /// "Igla#0123456789".
    /// </summary>
    private const char ManufactoryInfoSeparator = '#';

    extension(FirmwareNumericVersion)
    {
        public static FirmwareNumericVersion FromData(ReadOnlySpan<byte> data) => FirmwareNumericVersion.FromData(data.ToArray());
    }

    extension(STMFirmwareDateVersion)
    {
        public static bool TryFromData(ReadOnlySpan<byte> data, bool bluetoothDataOrder, out STMFirmwareDateVersion dateVersion)
        {
            dateVersion = data.Length < 4 ? null
                : bluetoothDataOrder ? STMFirmwareDateVersion.FromBluetoothData(data.ToArray(), 0)
                : STMFirmwareDateVersion.FromHexData(data.ToArray(), 0);
            return dateVersion is not null;
        }
    }

    extension(STMFirmwareDateVersion self)
    {
        /// <summary>The 4 raw date bytes read as a little-endian 32-bit value.</summary>
        public uint ToUInt(bool bluetoothDataOrder) => BinaryPrimitives.ReadUInt32LittleEndian(self.ToRawData(bluetoothDataOrder));
    }

    extension(DEVICE self)
    {
        public bool isDualModeNRF52Device() => DeviceTypeRoutine.isDualModeNRF52Device(self);
    }

    extension(DeviceTypeRoutine)
    {
        public static bool isNRFOnlyDevice(DEVICE device) => new DeviceTypeIdentity(device).IsDeviceNRFOnly();
    }

    extension(NRFFirmwareFeatures)
    {
        /// <summary>
        /// The revision comes from the same BLE device information service as the manufactory
        /// info, so the same firmware versions have it.
        /// </summary>
        public static bool IsNRFRevisionSupported(FirmwareNumericVersion version) => RfFirmwareFeatures.IsManufactoryInfoSupported(version);

        public static DateTime GetDateFromSoftwareRevision(ReadOnlySpan<byte> revision) => NRFFirmwareFeatures.GetDateFromSoftwareRevision(revision.ToArray());

        /// <summary>The advertised name without its manufactory info; null for an empty name.</summary>
        public static string GetDeviceNameFromAdvertisingName(string localName)
        {
            var name = localName?.Split(ManufactoryInfoSeparator)[0];
            return string.IsNullOrWhiteSpace(name) ? null : name;
        }

        /// <summary>The manufactory info after the name in the advertised name; null when there is none.</summary>
        public static string TryGetManufactoryInfoFromAdvertisingName(string localName)
        {
            var separator = localName?.IndexOf(ManufactoryInfoSeparator) ?? -1;
            return separator < 0 || separator == localName.Length - 1 ? null : localName[(separator + 1)..];
        }
    }
}

/// <summary>
/// A firmware type field of width T (a byte in the UIMP 1.0 replies), compared with FW_VERSION.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal readonly struct FwVersionGenericEnum<T>(T value) : IEquatable<FwVersionGenericEnum<T>>
    where T : unmanaged, IEquatable<T>
{
    private readonly T value = value;

    public static explicit operator FwVersionGenericEnum<T>(FW_VERSION version)
    {
        var raw = (long)version;
        return new FwVersionGenericEnum<T>(Unsafe.As<long, T>(ref raw));
    }

    public bool Equals(FwVersionGenericEnum<T> other) => value.Equals(other.value);
    public override bool Equals(object? obj) => obj is FwVersionGenericEnum<T> other && Equals(other);
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(FwVersionGenericEnum<T> left, FwVersionGenericEnum<T> right) => left.Equals(right);
    public static bool operator !=(FwVersionGenericEnum<T> left, FwVersionGenericEnum<T> right) => !left.Equals(right);
}
