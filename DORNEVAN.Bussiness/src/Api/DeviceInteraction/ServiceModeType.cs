namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum ServiceModeType
{
    Unknown = 0,
    EnableServiceMode,
    DisableServiceMode,
    TransportMode,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    EnterServiceModeType1 = EnableServiceMode,
}
