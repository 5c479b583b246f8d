using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

/// <summary>
/// Data type for GATT timeouts.
/// We do not use BleTimeout because it's bad design.
/// </summary>
[StructLayout(LayoutKind.Auto)]
public readonly struct DeviceTimeout
{
    public readonly ushort Milliseconds;

    public DeviceTimeout(ushort milliseconds)
    {
        Milliseconds = milliseconds;
    }

    /// <summary>
    /// Drops fractions and clamps anything above 65535 ms: 1.9 ms gives 1, and 90 s gives 65535.
    /// </summary>
    public static explicit operator DeviceTimeout(TimeSpan timespan) =>
        new((ushort)Math.Min((long)timespan.TotalMilliseconds, ushort.MaxValue));

    public static explicit operator TimeSpan(DeviceTimeout timeout) =>
        TimeSpan.FromMilliseconds(timeout.Milliseconds);
}
