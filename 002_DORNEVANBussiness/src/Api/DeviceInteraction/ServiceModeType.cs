namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum ServiceModeType
{
    Unknown = 0,
    EnableServiceMode,
    DisableServiceMode,
    TransportMode,
    // Names the app (013) uses
    EnterServiceModeType1 = EnableServiceMode,
}
