namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public enum StageResult
{
    Success,
    Failure,
    Interrupted,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    Error = Failure,
    Canceled = Interrupted,
}

public enum StageStatus
{
    Waiting,
    InProgress,
    Cancelled,
    Error,
    Done,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    Initial = Waiting,
    NotStarted = Waiting,
    Scheduled = InProgress,
    Faulted = Error,
}
