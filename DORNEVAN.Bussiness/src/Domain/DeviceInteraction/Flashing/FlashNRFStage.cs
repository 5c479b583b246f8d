namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;

/// <summary>
/// Members are unnumbered, so their values follow declaration order starting at zero.
/// </summary>
public enum FlashNRFStage
{
    StageDFUInitialization, // планируется в самом начале
    StageBootloaderEnabling,
    StageFirmwareUpload,
}
