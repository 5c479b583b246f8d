/*
 * Tracks a characteristic's type and handle, plus its CCC handle and value once set; 0xFFFF marks
 * a handle that is not set, from which HasCCC, Discovered and the notify and indicate flags are
 * derived.
 */
using System;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class CharacteristicHandle
{
    private const UInt16 InvalidHandle = 0xFFFF;   /* Value not set*/

    /// <summary>
    /// Uses handle 0, so Discovered is true while IsValid is false.
    /// </summary>
    public static CharacteristicHandle Unknown { get; } = new(CharacteristicType.Unknown, 0);

    public ushort Handle { get; } = InvalidHandle;

    public CharacteristicType Type { get; }

    public ushort CccNativeHandle { get; internal set; } = InvalidHandle;

    public CccValue Ccc { get; internal set; }

    public bool HasCCC => CccNativeHandle != InvalidHandle;

    public bool Discovered => Handle != InvalidHandle;

    public bool IsValid => Type != CharacteristicType.Unknown;

    /// <summary>
    /// Notifying requires both the Notify value and a known CCC handle.
    /// </summary>
    public bool IsNotifying => Ccc == CccValue.Notify && HasCCC;

    public bool IsIndicating => Ccc == CccValue.Indicate && HasCCC;

    public CharacteristicHandle(CharacteristicType type, ushort characteristic)
    {
        Type   = type;
        Handle = characteristic;
    }

    public bool AreEqual(ushort characteristic) => Handle == characteristic;

    public override string ToString() => Type.ToString();
}
