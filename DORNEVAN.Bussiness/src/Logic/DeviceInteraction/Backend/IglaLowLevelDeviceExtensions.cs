using DORNEVAN.Transport;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal static class IglaLowLevelDeviceExtensions
{
    extension(ILowLevelDevice)
    {
        /// <summary>
        /// The code this program sends from (the external software client); replies address it.
        /// </summary>
        public static SOURCE_CODE ClientSourceCode => SOURCE_CODE.CLIENT_CODE_EXTERNAL_SOFT;
    }

    /// <summary>
    /// A device reached over the radio link (BLE) rather than a wire (USB, CAN).
    /// </summary>
    public static bool IsWirelessDevice(this ILowLevelDevice self) => self.DeviceType == PHY_IFACE.wireless;
}
