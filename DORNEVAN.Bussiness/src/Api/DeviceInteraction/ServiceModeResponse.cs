/*
 * Outcomes of a service mode request, including not supported.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public enum ServiceModeResponse
    {
        Error,
        NotSupported,
        Success,
    };
}
