/*
 * Radio modes a device can be in, including Unknown.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public enum RadioModeType
    {
        Unknown,
        Normal,
        AddKeyFobs,
        AddPhones,
        ExclusiveAccess,
        DFU
    }
}
