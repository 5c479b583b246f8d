/*
 * Wraps an InstallUpdateStatus, which is stored without a range check.
 */
namespace DORNEVAN.Bussiness.Api.AppUpdate;

public sealed class InstallUpdateResponse
{
    public InstallUpdateStatus Status { get; }

    public InstallUpdateResponse(InstallUpdateStatus status)
    {
        Status = status;
    }
}
