/*
 * Empty common base for firmware check results, carrying no state.
 */
namespace DORNEVAN.Bussiness.Domain.Firmware;

public class BaseCheckFirmwareModel
{
    public BaseCheckFirmwareModel()
    {
    }
}
