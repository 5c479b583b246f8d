/*
 * Holds the status of the last flash stage reached; each of its three checks delegates to
 * StageStatus, so failure and cancellation are judged only from that final status.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class FlashDeviceResponse<TStage>
{
    public StageStatus LastStageStatus { get; }

    public FlashDeviceResponse(StageStatus lastStageStatus)
    {
        LastStageStatus = lastStageStatus;
    }

    public bool IsFailure()
    {
        return LastStageStatus.IsError();
    }

    public bool IsCancelled()
    {
        return LastStageStatus.IsCancelled();
    }

    public bool IsFailureOrCancelled()
    {
        return LastStageStatus.IsErrorOrCancelled();
    }
}
