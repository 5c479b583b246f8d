/*
 * These extensions fix the characteristic type passed to CharacteristicsCache lookups. Minimal
 * services means that both Tx and Rx are present, or at least one of the two DFU characteristics
 * is. Each Has call can replace the calling thread's last-used entry.
 */
namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class CharacteristicsCacheExtensions
{
    public static bool ValidateTxCharacteristic(this CharacteristicsCache self, ushort handle)
    {
        return self.ValidateCharateristicHandle(CharacteristicType.Tx, handle);
    }

    public static bool ValidateRxCharacteristic(this CharacteristicsCache self, ushort handle)
    {
        return self.ValidateCharateristicHandle(CharacteristicType.Rx, handle);
    }

    public static bool HasTxRxServiceAvailable(this CharacteristicsCache self)
    {
        // Both Tx and Rx must be cached. If Tx is missing, Rx is never queried.
        return self.HasCharacteristic(CharacteristicType.Tx) && self.HasCharacteristic(CharacteristicType.Rx);
    }

    public static bool HasDFUServiceAvailable(this CharacteristicsCache self)
    {
        return self.HasCharacteristic(CharacteristicType.SecureDfuControlPoint)
               || self.HasCharacteristic(CharacteristicType.SecureDfuPacket);
    }
    public static bool HasMinimalServicesAvailable(this CharacteristicsCache self)
    {
        return self.HasTxRxServiceAvailable() || self.HasDFUServiceAvailable();
    }
}
