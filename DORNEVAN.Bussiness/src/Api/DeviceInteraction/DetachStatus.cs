namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public enum DetachStatus
{
    Started,
    Done,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    Progress = Started,
}
