/*
 * Ordered stages of a calculation run; the later members are aliases that share values with the
 * first five.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public enum CalculationStage
{
    StageReadData = 0,
    StageWaiting,
    StageProcessing,
    StageWriteData,
    Done,
    // Names the app (DORNEVAN.Presentation.Wpf) uses
    DataRead = StageReadData,
    WaitingBeforeCalc = StageWaiting,
    Calculating = StageProcessing,
    WriteData = StageWriteData,
    BackUpload = StageWriteData,
    Complete = Done,
};
