/*
 * Immutable response saying whether the device reports being in key fob pairing mode.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public class KeyFobsPairingModeResponse
    {
        public readonly bool IsInPairingMode;

        public KeyFobsPairingModeResponse(bool isInPairingMode)
        {
            IsInPairingMode = isInPairingMode;
        }
    }
}
