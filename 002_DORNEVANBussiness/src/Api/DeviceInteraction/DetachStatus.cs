namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum DetachStatus
{
    Started,
    Done
}
