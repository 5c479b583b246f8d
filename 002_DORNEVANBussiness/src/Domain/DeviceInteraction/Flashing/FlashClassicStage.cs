namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;

public enum FlashClassicStage
{
    StageJumpToBootloader, // планируется в самом начале
    StageEraseFlash,
    StageWriteData,
    StageWriteCrc,
    StageReboot,  // планируется в самом конце
    StageSync,
}
