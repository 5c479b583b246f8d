/*
 * Maps three device types to their destination codes and throws InvalidOperationException for any
 * other type, so callers may pass only one of those three.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal static class DeviceTypeExtensions
{
    public static DEST_CODE NRFToServerCode(DEVICE device)
    {
        switch (device)
        {
            case DEVICE.DEVICE_nRF_MINI_S:
                return DEST_CODE.DEST_NRF_MINI_S;
            case DEVICE.DEVICE_GAMMA_X:
                return DEST_CODE.DEST_GAMMA_X;
            case DEVICE.DEVICE_IGLA_NANO_IR:
                return DEST_CODE.DEST_IGLA_NANO;
            default:
                throw new InvalidOperationException();
        }
    }
}
