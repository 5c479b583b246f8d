/*
 * Presents a stable set of device properties that can be re-pointed at a different
 * IDeviceProperties source without callers having to re-subscribe. Plain values such as the
 * address and capabilities are copied as snapshots. Each observable property is wrapped in a
 * ProxyDevicePropertyDesc whose WatchChanges follows whichever source it was last given. The
 * constructor builds the wrappers once, UpdateFromDeviceProperties swaps the snapshots and wrapper
 * sources in place, and Dispose tears the wrappers down.
 */
using System.Net.NetworkInformation;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

public class ProxyDeviceProperties : IProxyDeviceProperties
{
    #region proxied values

    /// <summary>
    /// Copied from the source at construction and on each update, so these do not follow later
    /// changes made on the source object itself.
    /// </summary>
    public PHY_IFACE Interface { get; private set; }
    public PhysicalAddress DeviceAddress { get; private set; }
    public DeviceTypeIdentity NRFDeviceType { get; private set; }
    public DeviceTypeIdentity DescriptorDeviceType { get; private set; }
    public DeviceCaps CoreCapabilities { get; private set; }
    public DeviceAdvancedOptionsCaps AdvancedCapabilities { get; private set; }

    #endregion

    /// <summary>
    /// Each getter returns the same wrapper instance for this object's whole lifetime, so
    /// references and subscriptions taken from it survive UpdateFromDeviceProperties.
    /// </summary>
    public IDevicePropertyDesc<DeviceStatusDesc> DeviceStatusProperty => deviceStatus;
    public IDevicePropertyDesc<bool> DeviceOfflineProperty => deviceOffline;
    public IDevicePropertyDesc<bool> BootloaderModeProperty => bootloaderMode;
    public IDevicePropertyDesc<FirmwareNumericVersion> MinSupportedVersionProperty => minSupportedVersion;
    public IDevicePropertyDesc<sbyte> QualityOfSignalProperty => qualityOfSignal;
    public IDevicePropertyDesc<FirmwareNumericVersion> NRFVersionProperty => nRFVersion;
    public IDevicePropertyDesc<DateTime> NRFRevisionProperty => nRFRevision;
    public IDevicePropertyDesc<FirmwareNumericVersion> STMVersionProperty => stmVersion;
    public IDevicePropertyDesc<DateTime> STMRevisionProperty => stmRevision;
    public IDevicePropertyDesc<int> HardwareRevisionProperty => hardwareRevision;
    public IDevicePropertyDesc<string> DeviceAdvertisingNameProperty => deviceAdvertisingName;
    public IDevicePropertyDesc<string> DeviceSerialNumberProperty => deviceSerialNumber;
    public IDevicePropertyDesc<string> DescriptorNameProperty => descriptorName;
    public IDevicePropertyDesc<string> ManufactoryInfoProperty => manufactoryInfo;

    /// <summary>
    /// Wrappers owned by this object. They are readonly because updates change what a wrapper
    /// points at, never the wrapper itself.
    /// </summary>
    private readonly ProxyDevicePropertyDesc<DeviceStatusDesc> deviceStatus;
    private readonly ProxyDevicePropertyDesc<bool> deviceOffline;
    private readonly ProxyDevicePropertyDesc<bool> bootloaderMode;
    private readonly ProxyDevicePropertyDesc<FirmwareNumericVersion> minSupportedVersion;
    private readonly ProxyDevicePropertyDesc<sbyte> qualityOfSignal;
    private readonly ProxyDevicePropertyDesc<FirmwareNumericVersion> nRFVersion;
    private readonly ProxyDevicePropertyDesc<DateTime> nRFRevision;
    private readonly ProxyDevicePropertyDesc<FirmwareNumericVersion> stmVersion;
    private readonly ProxyDevicePropertyDesc<DateTime> stmRevision;
    private readonly ProxyDevicePropertyDesc<int> hardwareRevision;
    private readonly ProxyDevicePropertyDesc<string> deviceAdvertisingName;
    private readonly ProxyDevicePropertyDesc<string> deviceSerialNumber;
    private readonly ProxyDevicePropertyDesc<string> descriptorName;
    private readonly ProxyDevicePropertyDesc<string> manufactoryInfo;

    /// <summary>
    /// A null deviceProperties fails on the first member access, and any null descriptor makes its
    /// wrapper throw ArgumentNullException.
    /// </summary>
    public ProxyDeviceProperties(IDeviceProperties deviceProperties)
    {
        Interface = deviceProperties.Interface;
        DeviceAddress = deviceProperties.DeviceAddress;
        NRFDeviceType = deviceProperties.NRFDeviceType;
        DescriptorDeviceType = deviceProperties.DescriptorDeviceType;
        CoreCapabilities = deviceProperties.CoreCapabilities;
        AdvancedCapabilities = deviceProperties.AdvancedCapabilities;

        deviceStatus = new ProxyDevicePropertyDesc<DeviceStatusDesc>(deviceProperties.DeviceStatusProperty);
        deviceOffline = new ProxyDevicePropertyDesc<bool>(deviceProperties.DeviceOfflineProperty);
        bootloaderMode = new ProxyDevicePropertyDesc<bool>(deviceProperties.BootloaderModeProperty);
        minSupportedVersion = new ProxyDevicePropertyDesc<FirmwareNumericVersion>(deviceProperties.MinSupportedVersionProperty);
        qualityOfSignal = new ProxyDevicePropertyDesc<sbyte>(deviceProperties.QualityOfSignalProperty);
        nRFVersion = new ProxyDevicePropertyDesc<FirmwareNumericVersion>(deviceProperties.NRFVersionProperty);
        nRFRevision = new ProxyDevicePropertyDesc<DateTime>(deviceProperties.NRFRevisionProperty);
        stmVersion = new ProxyDevicePropertyDesc<FirmwareNumericVersion>(deviceProperties.STMVersionProperty);
        stmRevision = new ProxyDevicePropertyDesc<DateTime>(deviceProperties.STMRevisionProperty);
        hardwareRevision = new ProxyDevicePropertyDesc<int>(deviceProperties.HardwareRevisionProperty);
        deviceAdvertisingName = new ProxyDevicePropertyDesc<string>(deviceProperties.DeviceAdvertisingNameProperty);
        deviceSerialNumber = new ProxyDevicePropertyDesc<string>(deviceProperties.DeviceSerialNumberProperty);
        descriptorName = new ProxyDevicePropertyDesc<string>(deviceProperties.DescriptorNameProperty);
        manufactoryInfo = new ProxyDevicePropertyDesc<string>(deviceProperties.ManufactoryInfoProperty);
    }

    /// <summary>
    /// Starts from the shared static stub, so every proxy made this way reads the same default
    /// holders until it is updated. A value pushed into that stub shows up in all of those proxies.
    /// </summary>
    public ProxyDeviceProperties() : this(StubbedDeviceProperties.DefaultEmptyDeviceProperties) { }

    /// <summary>
    /// Disposes only the wrappers this object created; the IDeviceProperties sources passed in stay
    /// owned by the caller.
    /// </summary>
    public void Dispose()
    {
        deviceStatus.Dispose();
        deviceOffline.Dispose();
        bootloaderMode.Dispose();
        minSupportedVersion.Dispose();
        qualityOfSignal.Dispose();
        nRFVersion.Dispose();
        nRFRevision.Dispose();
        stmVersion.Dispose();
        stmRevision.Dispose();
        hardwareRevision.Dispose();
        deviceAdvertisingName.Dispose();
        deviceSerialNumber.Dispose();
        descriptorName.Dispose();
        manufactoryInfo.Dispose();
    }

    /// <summary>
    /// Replaces the snapshots first and then re-points each wrapper in turn. If a step throws
    /// partway, for example on a null descriptor, the object is left mixed: earlier wrappers point
    /// at the new source and later ones at the old.
    /// </summary>
    public void UpdateFromDeviceProperties(IDeviceProperties deviceProperties)
    {
        Interface = deviceProperties.Interface;
        DeviceAddress = deviceProperties.DeviceAddress;
        NRFDeviceType = deviceProperties.NRFDeviceType;
        DescriptorDeviceType = deviceProperties.DescriptorDeviceType;
        CoreCapabilities = deviceProperties.CoreCapabilities;
        AdvancedCapabilities = deviceProperties.AdvancedCapabilities;

        // Each UpdateSource pushes the new change stream to existing WatchChanges subscribers.
        // From then on they receive the new source's values instead of the old one's.
        deviceStatus.UpdateSource(deviceProperties.DeviceStatusProperty);
        deviceOffline.UpdateSource(deviceProperties.DeviceOfflineProperty);
        bootloaderMode.UpdateSource(deviceProperties.BootloaderModeProperty);
        minSupportedVersion.UpdateSource(deviceProperties.MinSupportedVersionProperty);
        qualityOfSignal.UpdateSource(deviceProperties.QualityOfSignalProperty);
        nRFVersion.UpdateSource(deviceProperties.NRFVersionProperty);
        nRFRevision.UpdateSource(deviceProperties.NRFRevisionProperty);
        stmVersion.UpdateSource(deviceProperties.STMVersionProperty);
        stmRevision.UpdateSource(deviceProperties.STMRevisionProperty);
        hardwareRevision.UpdateSource(deviceProperties.HardwareRevisionProperty);
        deviceAdvertisingName.UpdateSource(deviceProperties.DeviceAdvertisingNameProperty);
        deviceSerialNumber.UpdateSource(deviceProperties.DeviceSerialNumberProperty);
        descriptorName.UpdateSource(deviceProperties.DescriptorNameProperty);
        manufactoryInfo.UpdateSource(deviceProperties.ManufactoryInfoProperty);
    }
}
