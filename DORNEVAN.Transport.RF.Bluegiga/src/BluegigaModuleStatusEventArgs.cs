/*
 * Carries one module status value to handlers of the module manager's ModuleStatus event.
 */
namespace DORNEVAN.Transport.RF.Bluegiga;

internal sealed class BluegigaModuleStatusEventArgs
{
    public BluegigaModuleStatus Status { get; }
    public BluegigaModuleStatusEventArgs(BluegigaModuleStatus status)
    {
        Status = status;
    }
}
