namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public enum StageResult
{
    Success,
    Failure,
    Interrupted
}

public enum StageStatus
{
    Waiting,
    InProgress,
    Cancelled,
    Error,
    Done
}
