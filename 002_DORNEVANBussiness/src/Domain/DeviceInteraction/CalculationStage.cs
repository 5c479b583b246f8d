namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public enum CalculationStage
{
    StageReadData = 0,
    StageWaiting,
    StageProcessing,
    StageWriteData,
    Done
};
