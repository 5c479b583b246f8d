using DORNEVAN.Bussiness.Domain.DeviceInteraction;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands;

/// <summary>
/// Offers a collection of extension methods designed for <see cref="IDeviceRequest"/>
/// </summary>
internal static class DeviceRequestExtensions
{
    /// <summary>
    /// Retrieve <see cref="IDeviceRequest.DeviceTimings"/> from instance of <see cref="IDeviceRequest"/> or return the
    /// supplied default value
    /// </summary>
    public static DeviceTimings GetDeviceTimingsOrDefault(this IDeviceRequest sidecar, DeviceTimings defaultTimings)
    {
        // Throws on a null request. A null DeviceTimings falls back to the supplied default.
        ArgumentNullException.ThrowIfNull(sidecar);

        return sidecar.DeviceTimings ?? defaultTimings;
    }

    /// <summary>
    /// Retrieve <see cref="IDeviceRequest.Timeout"/> from instance of <see cref="IDeviceRequest"/> or return the
    /// supplied default value
    /// </summary>
    public static TimeSpan GetTimeoutOrDefault(this IDeviceRequest sidecar, TimeSpan defaultValue)
    {
        // Throws on a null request. A null Timeout falls back to the supplied default.
        ArgumentNullException.ThrowIfNull(sidecar);

        return sidecar.Timeout ?? defaultValue;
    }

    /// <summary>
    /// Retrieve <see cref="IDeviceRequest.MaxRetryCount"/> from instance of <see cref="IDeviceRequest"/> or return the
    /// supplied default value
    /// </summary>
    public static int GetMaxRetryCountOrDefault(this IDeviceRequest sidecar, int defaultValue)
    {
        ArgumentNullException.ThrowIfNull(sidecar);
        // Only the supplied default is range-checked. A count set on the request is returned as it
        // is.
        ArgumentOutOfRangeException.ThrowIfLessThan(defaultValue, 0);

        return sidecar.MaxRetryCount ?? defaultValue;
    }
}
