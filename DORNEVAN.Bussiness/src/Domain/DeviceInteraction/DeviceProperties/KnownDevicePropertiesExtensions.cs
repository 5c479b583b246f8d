/*
 * Turns a DeviceProperties value into display text via its ToString result.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

public static class KnownDevicePropertiesExtensions {
    public static string AsReadableString(this DeviceProperties self) {
        return self.ToString();
    }
}
