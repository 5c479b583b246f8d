/*
 * Sealed check result that adds nothing to its empty base.
 */
namespace DORNEVAN.Bussiness.Domain.Firmware;

public sealed class NRFFirmwareCheckModel : BaseCheckFirmwareModel
{
    public NRFFirmwareCheckModel()
    {
    }
}
