/*
 * Wraps a DEVICE enum value so devices can be compared by type, with implicit conversions both
 * ways so either form can be passed where the other is expected. Equality, the == and != operators
 * and every IsDeviceType overload compare only the DeviceType field. The two- and three-argument
 * overloads avoid building a span for small candidate lists.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Author;
using IglaLib;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

/// <summary>
/// Data type to identify device by type.
/// </summary>
/// <see cref="DEVICE"/>
[StructLayout(LayoutKind.Auto)]
public readonly struct DeviceTypeIdentity : IEquatable<DeviceTypeIdentity>
{
    public readonly DEVICE DeviceType;

    public DeviceTypeIdentity(DEVICE deviceType)
    {
        DeviceType = deviceType;
    }

    public static implicit operator DEVICE(DeviceTypeIdentity param) => param.DeviceType;
    public static implicit operator DeviceTypeIdentity(DEVICE param) => new(param);

    /// <summary>
    /// The enum's _FORCE_ENUM_SIZE_INT member serves as the unknown marker, and
    /// CheckFirmwareModel.CreateInvalid uses it too.
    /// </summary>
    public bool IsUnknownDescriptor => DeviceType == DEVICE._FORCE_ENUM_SIZE_INT;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(DeviceTypeIdentity other) => DeviceType == other.DeviceType;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsDeviceType(DEVICE type) => DeviceType == type;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsDeviceType(DEVICE arg0, DEVICE arg1) =>
        DeviceType == arg0 || DeviceType == arg1;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsDeviceType(DEVICE arg0, DEVICE arg1, DEVICE arg2) =>
        DeviceType == arg0 || DeviceType == arg1 || DeviceType == arg2;

    /// <summary>
    /// Linear scan over the candidates; an empty span returns false.
    /// </summary>
    public bool IsDeviceType(params ReadOnlySpan<DEVICE> devices)
    {
        foreach (var device in devices)
            if (DeviceType == device)
                return true;

        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(DeviceTypeIdentity left, DeviceTypeIdentity right) => left.Equals(right);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(DeviceTypeIdentity left, DeviceTypeIdentity right) => !(left == right);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override bool Equals(object obj) => obj is DeviceTypeIdentity otherObj && Equals(otherObj);

    /// <summary>
    /// Casting to byte keeps only the low 8 bits, so types that differ only above those bits share
    /// a hash but remain unequal under Equals.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override int GetHashCode() => (byte)DeviceType;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override string ToString() => DeviceTypeRoutine.AdvertisingName(DeviceType);
}
