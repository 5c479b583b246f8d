/*
 * Immutable result of detaching from a device, holding only whether it was disposed.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public class DetachFromDeviceResponse
    {
        public bool Disposed { get; }
        public DetachFromDeviceResponse(bool disposed)
        {
            Disposed = disposed;
        }
    }
}
