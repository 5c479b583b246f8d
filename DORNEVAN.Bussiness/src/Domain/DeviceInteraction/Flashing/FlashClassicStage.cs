namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;

public enum FlashClassicStage
{
    StageJumpToBootloader, // планируется в самом начале
    StageEraseFlash,
    StageWriteData,
    StageWriteCrc,
    StageReboot,  // планируется в самом конце
    StageSync,
    // Names the app (DORNEVAN.Presentation.Wpf) uses; FlashingProcess is the stage with a percentage, Done the last one
    JumpToBootloader = StageJumpToBootloader,
    EraseFlash = StageEraseFlash,
    WriteData = StageWriteData,
    WriteCrc = StageWriteCrc,
    Reboot = StageReboot,
    FlashingProcess = StageWriteData,
    Done = StageReboot,
}
