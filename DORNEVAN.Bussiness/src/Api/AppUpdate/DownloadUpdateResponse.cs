/*
 * Wraps a DownloadStatus, which is stored without a range check.
 */
namespace DORNEVAN.Bussiness.Api.AppUpdate;

public sealed class DownloadUpdateResponse
{
    public DownloadStatus Status { get; }

    public DownloadUpdateResponse(DownloadStatus status)
    {
        Status = status;
    }
}
