namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum RadioHidState
{
    Unknown,
    Classic,
    Second,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    On = Classic,
    Incompatible = Unknown,
}
