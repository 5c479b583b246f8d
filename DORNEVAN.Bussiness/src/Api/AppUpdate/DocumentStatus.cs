/*
 * Result codes for downloading and for installing an application update.
 */
namespace DORNEVAN.Bussiness.Api.AppUpdate;

public enum DownloadStatus
{
    Success,
    HttpError,
}

public enum InstallUpdateStatus
{
    Success,
    InvalidArchive,
    UnableToCopy,
}
