/*
 * Reboot request kinds, numbered from zero in declaration order.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;

public enum RebootStatus
{
    RequestBootloaderMode = 0,
    RequestApplicationMode,
    NormalReboot,
    RebootSaveSession,
}
