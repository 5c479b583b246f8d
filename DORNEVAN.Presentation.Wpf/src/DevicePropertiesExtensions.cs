using System;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using IglaLib;

namespace DORNEVAN.Presentation.Wpf;

/// <summary>
/// The device properties under the names the app reads (device.NRFVersion.Value,
/// device.BootloaderMode.WatchChanges). The business layer names them ...Property and keeps the
/// address and the device types as plain values that never change for one device, so those are
/// read and watched as that single value.
/// </summary>
public static class DevicePropertiesExtensions
{
    extension(IDeviceProperties self)
    {
        public IDevicePropertyDesc<DeviceStatusDesc> DeviceStatus => self.DeviceStatusProperty;
        public IDevicePropertyDesc<bool> DeviceOffline => self.DeviceOfflineProperty;
        public IDevicePropertyDesc<bool> BootloaderMode => self.BootloaderModeProperty;
        public IDevicePropertyDesc<FirmwareNumericVersion> MinSupportedVersion => self.MinSupportedVersionProperty;
        public IDevicePropertyDesc<sbyte> QualityOfSignal => self.QualityOfSignalProperty;
        public IDevicePropertyDesc<FirmwareNumericVersion> NRFVersion => self.NRFVersionProperty;
        public IDevicePropertyDesc<DateTime> NRFRevision => self.NRFRevisionProperty;
        public IDevicePropertyDesc<FirmwareNumericVersion> STMVersion => self.STMVersionProperty;
        public IDevicePropertyDesc<DateTime> STMRevision => self.STMRevisionProperty;
        public IDevicePropertyDesc<string> DeviceAdvertisingName => self.DeviceAdvertisingNameProperty;
        public IDevicePropertyDesc<string> DeviceSerialNumber => self.DeviceSerialNumberProperty;
        public IDevicePropertyDesc<string> DescriptorName => self.DescriptorNameProperty;
        public IDevicePropertyDesc<string> ManufactoryInfo => self.ManufactoryInfoProperty;
    }

    extension(PhysicalAddress self)
    {
        public PhysicalAddress Value => self;
        public IObservable<PhysicalAddress> WatchChanges => Observable.Return(self);
    }

    extension(DeviceTypeIdentity self)
    {
        public DeviceTypeIdentity Value => self;
        public IObservable<DeviceTypeIdentity> WatchChanges => Observable.Return(self);
    }
}
