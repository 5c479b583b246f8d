namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum RadioHidState
{
    Unknown,
    Classic,
    Second
}
