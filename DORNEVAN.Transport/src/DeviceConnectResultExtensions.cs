/*
 * Sorts connect results into two groups: only Connected and AlreadyConnected count as valid, and
 * every other value, such as Failed or UserCancelled, counts as invalid.
 */
namespace DORNEVAN.Transport;

public static class DeviceConnectResultExtensions
{
    public static bool IsValidResult (this DeviceConnectResult self) => self == DeviceConnectResult.Connected || self == DeviceConnectResult.AlreadyConnected;
    public static bool IsInvalidResult (this DeviceConnectResult self) => !IsValidResult(self);
}
