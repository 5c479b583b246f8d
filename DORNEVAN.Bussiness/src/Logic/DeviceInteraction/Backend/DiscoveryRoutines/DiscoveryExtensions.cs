using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Transport;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.DiscoveryRoutines;

/// <summary>
/// How <see cref="DeviceTypeRoutine"/> names a device for the list of found devices.
/// </summary>
[Flags]
internal enum AdvertisingNamesResolver
{
    /// <summary>The name of the device type as its NRF advertises it.</summary>
    Default = 0,
    NRF_WithoutPrefix = Default,
    /// <summary>The AW edition asks for its own naming; the repo has no other names, so it names as Default.</summary>
    ProtocolAw = Default,
    AddPrefix = Default,
    /// <summary>A type with no advertised name still gets one (its type name).</summary>
    UniqueAppender = 1,
}

internal static class DiscoveryExtensions
{
    extension(DeviceTypeRoutine)
    {
        public static string AdvertisingName(DEVICE device, AdvertisingNamesResolver resolver)
        {
            var name = DeviceTypeRoutine.AdvertisingName(device);
            return name is null && resolver.HasFlag(AdvertisingNamesResolver.UniqueAppender) ? device.ToString() : name;
        }
    }

    /// <summary>
    /// Bootloader: advertising as DFU target with its device type; Preupdate: as DFU target without
    /// one; Application otherwise.
    /// </summary>
    public static BootloaderState GetDeviceState(this IAdvertisingDataService self)
        => !self.IsDFU ? BootloaderState.Application
            : self.DeviceType is null ? BootloaderState.Preupdate : BootloaderState.Bootloader;

    /// <summary>The advertised local name without padding (NUL bytes, spaces).</summary>
    public static ReadOnlySpan<char> GetFilteredLocalName(this IAdvertisingDataService self)
        => (self.LocalName ?? string.Empty).AsSpan().Trim('\0').Trim();

    public static void AddCoreCapability(this StubbedDeviceProperties self, DeviceCaps capability)
        => self.CoreCapabilities |= capability;

    public static void AddAdvancedCapability(this StubbedDeviceProperties self, DeviceAdvancedOptionsCaps capability)
        => self.AdvancedCapabilities |= capability;
}
