/*
 * Provides an in-memory IDeviceProperties with placeholder values that code in the assembly can
 * set by hand. Each observable property is a DefaultDevicePropertyDesc seeded with a neutral
 * value. The Update methods write straight into those holders after checking that the object has
 * not been disposed. A shared static instance serves as the empty default that the parameterless
 * ProxyDeviceProperties constructor points at.
 */
using System.Net.NetworkInformation;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

internal class StubbedDeviceProperties : IDeviceProperties
{
    /// <summary>
    /// One instance shared by every caller, so changing or disposing it affects every proxy built
    /// on it.
    /// </summary>
    public static StubbedDeviceProperties DefaultEmptyDeviceProperties { get; } = new();

    #region immutable values

    /// <summary>
    /// These stay at their type defaults unless set through the internal setters, so DeviceAddress
    /// starts as null.
    /// </summary>
    public PHY_IFACE Interface { get; internal set; }
    public PhysicalAddress DeviceAddress { get; internal set; }
    public DeviceTypeIdentity NRFDeviceType { get; internal set; }
    public DeviceTypeIdentity DescriptorDeviceType { get; internal set; }
    public DeviceCaps CoreCapabilities { get; internal set; }
    public DeviceAdvancedOptionsCaps AdvancedCapabilities { get; internal set; }

    #endregion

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
    /// Seed values are NotStarted, false for the flags, InvalidVersion for versions, sbyte.MinValue
    /// (-128) for signal quality, default DateTime and int, and empty strings.
    /// </summary>
    private readonly DefaultDevicePropertyDesc<DeviceStatusDesc> deviceStatus = new(DeviceStatusDesc.NotStarted);
    private readonly DefaultDevicePropertyDesc<bool> deviceOffline = new(false);
    private readonly DefaultDevicePropertyDesc<bool> bootloaderMode = new(false);
    private readonly DefaultDevicePropertyDesc<FirmwareNumericVersion> minSupportedVersion = new(FirmwareNumericVersion.InvalidVersion);
    private readonly DefaultDevicePropertyDesc<sbyte> qualityOfSignal = new(sbyte.MinValue);
    private readonly DefaultDevicePropertyDesc<FirmwareNumericVersion> nRFVersion = new(FirmwareNumericVersion.InvalidVersion);
    private readonly DefaultDevicePropertyDesc<DateTime> nRFRevision = new(default);
    private readonly DefaultDevicePropertyDesc<FirmwareNumericVersion> stmVersion = new(FirmwareNumericVersion.InvalidVersion);
    private readonly DefaultDevicePropertyDesc<DateTime> stmRevision = new(default);
    private readonly DefaultDevicePropertyDesc<int> hardwareRevision = new(default);
    private readonly DefaultDevicePropertyDesc<string> deviceAdvertisingName = new(string.Empty);
    private readonly DefaultDevicePropertyDesc<string> deviceSerialNumber = new(string.Empty);
    private readonly DefaultDevicePropertyDesc<string> descriptorName = new(string.Empty);
    private readonly DefaultDevicePropertyDesc<string> manufactoryInfo = new(string.Empty);

    /// <summary>
    /// Set only after OnDisposing returns. If OnDisposing throws, the object stays usable and a
    /// later Dispose retries the whole release.
    /// </summary>
    private bool isDisposed;
    public bool IsDisposed => isDisposed;

    /// <summary>
    /// A second call returns immediately because IsDisposed is already true.
    /// </summary>
    public virtual void Dispose()
    {
        if (IsDisposed) return;

        OnDisposing(true);
        isDisposed = true;
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// With disposing false it releases nothing; only the true path touches the managed holders.
    /// </summary>
    protected virtual void OnDisposing(bool disposing)
    {
        if (!disposing) return;

        deviceStatus.Dispose();
        deviceOffline.Dispose();
        bootloaderMode.Dispose();
        minSupportedVersion.Dispose();
        qualityOfSignal.Dispose();
        nRFVersion.Dispose();
        nRFRevision.Dispose();
        stmVersion.Dispose();
        stmRevision.Dispose();
        deviceAdvertisingName.Dispose();
        deviceSerialNumber.Dispose();
        descriptorName.Dispose();
        manufactoryInfo.Dispose();
    }

    #region stub methods

    /// <summary>
    /// Each Update method throws ObjectDisposedException once Dispose has run, then stores the
    /// value in the holder that the matching Property getter returns. Proxies wrapping this stub
    /// read the value through that holder.
    /// </summary>
    public void UpdateDeviceStatus(DeviceStatusDesc value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        deviceStatus.Value = value;
    }

    public void UpdateDeviceOffline(bool value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        deviceOffline.Value = value;
    }

    public void UpdateBootloaderMode(bool value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        bootloaderMode.Value = value;
    }

    public void UpdateMinSupportedVersion(FirmwareNumericVersion value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        minSupportedVersion.Value = value;
    }

    public void UpdateQualityOfSignal(sbyte value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        qualityOfSignal.Value = value;
    }

    public void UpdateNRFVersion(FirmwareNumericVersion value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        nRFVersion.Value = value;
    }

    public void UpdateNRFRevision(DateTime value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        nRFRevision.Value = value;
    }

    public void UpdateSTMVersion(FirmwareNumericVersion value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        stmVersion.Value = value;
    }

    public void UpdateSTMRevision(DateTime value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        stmRevision.Value = value;
    }

    /// <summary>
    /// Same check-then-store as the others, for the holder behind HardwareRevisionProperty.
    /// </summary>
    public void UpdateHardwareRevision(int value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        hardwareRevision.Value = value;
    }

    public void UpdateDeviceAdvertisingName(string value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        deviceAdvertisingName.Value = value;
    }

    public void UpdateDeviceSerialNumber(string value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        deviceSerialNumber.Value = value;
    }

    public void UpdateDescriptorName(string value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        descriptorName.Value = value;
    }

    /// <summary>
    /// The value is stored as given, with no validation, so null or empty strings pass straight
    /// through, as in the other string setters.
    /// </summary>
    public void UpdateManufactoryInfo(string value)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        manufactoryInfo.Value = value;
    }

    #endregion
}
