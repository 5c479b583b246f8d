/*
 * Outcomes of a remote autostart training request.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public enum RemoteAutostartTrainingResponse
    {
        Success,
        Error,
        AlreadyRunning,
        NotSupported,
    }
}
