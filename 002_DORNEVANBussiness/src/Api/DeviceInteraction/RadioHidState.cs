namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum RadioHidState
{
    Unknown,
    Classic,
    Second,
    // Names the app (013) uses
    On = Classic,
    Incompatible = Unknown,
}
