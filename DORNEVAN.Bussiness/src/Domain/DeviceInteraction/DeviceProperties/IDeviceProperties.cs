/*
 * Describes a device's state for observers. DeviceProperties names the tracked properties,
 * DeviceStatusDesc reports how discovery went, and IDeviceProperties bundles plain identity and
 * capability values with property descriptors. Each descriptor gives the current Value and an
 * IObservable of changes, so callers can either read once or subscribe. The empty non-generic
 * IDevicePropertyDesc lets descriptors of different value types share one type.
 */
using System;
using System.Net.NetworkInformation;

using Author.GlobalConf;

using IglaLib;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

public enum DeviceProperties
{
    DeviceStatus,
    DeviceOffline,
    DeviceAddress,
    BootloaderMode,
    DeviceAdvertisingName,
    DeviceSerialNumber,
    DescriptorDeviceType,
    DescriptorName,
    MinSupportedVersion,
    STMVersion,
    STMRevision,
    NRFDeviceType,
    NRFVersion,
    NRFRevision,
    ManufactoryInfo,
    QualityOfSignal,
}

public enum DeviceStatusDesc
{
    Success, // Everything is successful
    NotStarted, // The state machine hasn't yet started discovery of the device
    DiscoveryFailure, // An error occurred while starting device discovery
    ConnectionFailure, // An error occurred while establishing connection
    /// <summary>
    /// This is an alias of Success with the same value, so a switch cannot have case labels for
    /// both.
    /// </summary>
    DeviceIsReady = Success, // Name the app (DORNEVAN.Presentation.Wpf) uses
}

public interface IDeviceProperties
{
    /// <summary>
    /// These six members are plain values with no change stream, unlike the descriptor members
    /// below.
    /// </summary>
    PHY_IFACE Interface { get; }
    PhysicalAddress DeviceAddress { get; }

    DeviceTypeIdentity NRFDeviceType { get; }
    DeviceTypeIdentity DescriptorDeviceType { get; }
    DeviceCaps CoreCapabilities { get; }
    DeviceAdvancedOptionsCaps AdvancedCapabilities { get; }

    IDevicePropertyDesc<DeviceStatusDesc> DeviceStatusProperty { get; }
    IDevicePropertyDesc<bool> DeviceOfflineProperty { get; }
    IDevicePropertyDesc<bool> BootloaderModeProperty { get; }
    IDevicePropertyDesc<FirmwareNumericVersion> MinSupportedVersionProperty { get; }
    IDevicePropertyDesc<SByte> QualityOfSignalProperty { get; }

    IDevicePropertyDesc<FirmwareNumericVersion> NRFVersionProperty { get; }
    IDevicePropertyDesc<System.DateTime> NRFRevisionProperty { get; }
    IDevicePropertyDesc<FirmwareNumericVersion> STMVersionProperty { get; }
    IDevicePropertyDesc<System.DateTime> STMRevisionProperty { get; }

    IDevicePropertyDesc<int> HardwareRevisionProperty { get; }
    IDevicePropertyDesc<string> DeviceAdvertisingNameProperty { get; }
    IDevicePropertyDesc<string> DeviceSerialNumberProperty { get; }
    IDevicePropertyDesc<string> DescriptorNameProperty { get; }

    IDevicePropertyDesc<string> ManufactoryInfoProperty { get; }
}

/// <summary>
/// A device property, whatever its value type.
/// </summary>
public interface IDevicePropertyDesc
{
}

public interface IDevicePropertyDesc<TValue> : IDevicePropertyDesc
{
    /// <summary>
    /// Delivers later values to subscribers, while Value reads the current one without subscribing.
    /// </summary>
    IObservable<TValue> WatchChanges { get; }
    TValue Value { get; }
}
