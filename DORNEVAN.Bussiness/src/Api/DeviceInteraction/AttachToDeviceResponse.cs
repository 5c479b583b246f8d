/*
 * Immutable result of attaching to a device: a success flag and the session id it obtained.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public class AttachToDeviceResponse
    {
        public bool Success { get; }
        public int SessionId { get; }
        public AttachToDeviceResponse(bool success, int sessionId)
        {
            Success = success;
            SessionId = sessionId;
        }
    }
}
