namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum ServiceModeType
{
    Unknown = 0,
    EnableServiceMode,
    DisableServiceMode,
    TransportMode
}
