/*
 * Notification pairing a flashing stage, of the caller's stage type, with the status it reached;
 * FlashDeviceResponse, by contrast, keeps only the last status.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class FlashDeviceStageStatusNotification<TStage> : INotification
{
    public readonly TStage Stage;
    public readonly StageStatus Status;

    public FlashDeviceStageStatusNotification(TStage stage, StageStatus status)
    {
        Stage = stage;
        Status = status;
    }
}
