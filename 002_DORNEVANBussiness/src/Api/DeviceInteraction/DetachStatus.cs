namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum DetachStatus
{
    Started,
    Done,
    // Names the app (013) uses
    Progress = Started,
}
