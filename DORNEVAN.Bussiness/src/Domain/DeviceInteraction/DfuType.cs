/*
 * DFU image kinds, numbered from zero: bootloader, soft device, application.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

public enum DfuType
{
    Bootloader = 0,
    SoftDevice,
    Application,
}
