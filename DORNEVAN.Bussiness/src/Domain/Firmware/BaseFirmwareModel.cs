/*
 * Abstract base for loaded firmware, recording which file format a subclass holds.
 */
namespace DORNEVAN.Bussiness.Domain.Firmware;

public abstract class BaseFirmwareModel
{
    public FirmwareType FirmwareType { get; }

    protected BaseFirmwareModel(FirmwareType firmwareType)
    {
        FirmwareType = firmwareType;
    }
}
