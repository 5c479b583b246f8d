using Author.GlobalConf;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

/// <summary>
/// The device families SettingsFactory picks its settings pages by, read from the device's
/// (NRF) device type.
/// </summary>
public static class SettingsDevicePropertiesExtensions
{
    public static bool IsDeviceWithoutNRF(this IDeviceProperties self) => self.NRFDeviceType.IsDeviceWithoutNRF();

    /// <summary>
    /// Igla X and the Igla devices of the FD platform (not the FD autostart).
    /// </summary>
    public static bool IsIglaXLikeDevice(this IDeviceProperties self) =>
        self.NRFDeviceType.IsIglaXDevice() || self.NRFDeviceType.IsIglaFDPlatformFamilyDevice() || self.NRFDeviceType.IsIglaAlarmFDPlatformFamilyDevice();

    public static bool IsAutostartLikeDevice(this IDeviceProperties self) =>
        self.NRFDeviceType.IsAutostartFamilyDescriptor() || self.NRFDeviceType.IsAutostartFDFamilyDescriptor();

    public static bool IsKeylessBlockLikeDevice(this IDeviceProperties self) =>
        self.NRFDeviceType.IsKeylessBlockFamilyDescriptor() || self.NRFDeviceType.DeviceType is DEVICE_TYPE.KEYLESS_BLOCK or DEVICE_TYPE.IGLA_KL2;

    public static bool IsZondLikeDevice(this IDeviceProperties self) =>
        self.NRFDeviceType.IsZondFamilyDecriptor() || self.NRFDeviceType.DeviceType == DEVICE_TYPE.ZOND_T;
}
