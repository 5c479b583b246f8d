namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    /// <summary>
    /// A two-way outcome of the DFU mode switch.
    /// </summary>
    public enum DFUModeSwitchResponse
    {
        Success,
        Failure,
        // Names the app (DORNEVAN.Presentation.Wpf) uses
        Ok = Success,
        Error = Failure,
    }
}
