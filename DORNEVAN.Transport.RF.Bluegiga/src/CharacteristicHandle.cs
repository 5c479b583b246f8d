/*
 * Describes a characteristic by its type, its value handle and an optional CCC handle.
 * ushort.MaxValue marks a handle that is not yet known.
 */
namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class CharacteristicHandle
{
    private const ushort InvalidHandle = ushort.MaxValue;
    public CharacteristicType Type { get; }
    /// <summary>
    /// Built with handle 0, so IsValid is false while Discovered is true.
    /// </summary>
    public static CharacteristicHandle Unknown { get; } = new CharacteristicHandle(type: CharacteristicType.Unknown, characteristic: default);
    public CccValue Ccc { get; internal set; }
    public bool HasCCC => this.CccNativeHandle != InvalidHandle;
    public bool Discovered => this.Handle != InvalidHandle;
    public bool IsValid => this.Type != CharacteristicType.Unknown;
    /// <summary>
    /// Notifying needs both the Notify value and a known CCC handle; IsIndicating follows the same
    /// rule for Indicate.
    /// </summary>
    public bool IsNotifying => (this.Ccc == CccValue.Notify) && this.HasCCC;
    public bool IsIndicating => (this.Ccc == CccValue.Indicate) && this.HasCCC;
    public ushort Handle { get; } = InvalidHandle;
    public ushort CccNativeHandle { get; internal set; } = InvalidHandle;

    public CharacteristicHandle(CharacteristicType type, ushort characteristic)
    {
        Type = type;
        this.Handle = characteristic;
    }

    public bool AreEqual(ushort characteristic) => Handle == characteristic;

    public override string ToString() => this.Type.ToString();
}
