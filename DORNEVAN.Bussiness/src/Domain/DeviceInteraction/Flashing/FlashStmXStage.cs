namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;

public enum FlashStmXStage
{
    StageInstallingFirmware,
    StageWritingBootRecord,
    StageReboot, // планируется в самом конце
    // Names the app (DORNEVAN.Presentation.Wpf) uses; Write is the stage with a percentage, BootModeReset the last one
    InstallingFirmware = StageInstallingFirmware,
    WritingBootRecord = StageWritingBootRecord,
    Reboot = StageReboot,
    Write = StageInstallingFirmware,
    BootModeReset = StageReboot,
}
