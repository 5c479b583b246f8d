using DORNEVAN.Mediator;


namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    /// <summary>
    /// Selects hardware or software key fob pairing. The mode is fixed per request.
    /// </summary>
    public enum KeyFobsPairing
    {
        Hardware,
        Software,
        // Names the app (DORNEVAN.Presentation.Wpf) uses: key fobs pair in Hardware mode, phones in Software mode
        Set = Hardware,
        Cancell = Software,
    }

    public class KeyFobsPairingModeRequest : IQuery<KeyFobsPairingModeResponse>
    {
        public readonly KeyFobsPairing Mode;

        public KeyFobsPairingModeRequest(KeyFobsPairing mode)
        {
            Mode = mode;
        }
    }
}
