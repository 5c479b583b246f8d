namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;

public enum FlashStmXStage
{
    StageInstallingFirmware,
    StageWritingBootRecord,
    StageReboot // планируется в самом конце
}
