/*
 * Builds a CharacteristicHandle from a characteristic type and its attribute handle.
 */
namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class CharacteristicHandleExtensions
{
    public static CharacteristicHandle ToHandle(this CharacteristicType self, ushort handle)
        => new CharacteristicHandle(self, handle);
}
