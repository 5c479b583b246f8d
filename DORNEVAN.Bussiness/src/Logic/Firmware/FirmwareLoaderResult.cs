using DORNEVAN.Bussiness.Domain.Firmware;

namespace DORNEVAN.Bussiness.Logic.Firmware;

/// <summary>
/// Outcome of <see cref="FirmwareLoaderService.RunAsync"/>: the file's type, its validation and
/// the loaded model (null unless valid).
/// </summary>
internal sealed class FirmwareLoaderResult
{
    public FirmwareType Type { get; }
    public FirmwareValidation Validation { get; }
    public BaseFirmwareModel Model { get; }

    public FirmwareLoaderResult(FirmwareType firmwareType, FirmwareValidation firmwareValidation, BaseFirmwareModel model)
    {
        Type = firmwareType;
        Validation = firmwareValidation;
        Model = model;
    }
}
