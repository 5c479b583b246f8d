/*
 * Immutable pairing of a download status with the update it concerns. The info must be non-null,
 * but the status is not validated.
 */
using System;
using DORNEVAN.Bussiness.Domain.AppUpdate;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Update;

public class UpdateDownloadResult
{
    public UpdateDownloadStatus Status { get; }
    public UpdateInfo Info { get; }

    public UpdateDownloadResult(UpdateDownloadStatus status, UpdateInfo info)
    {
        Status = status;
        Info   = info ?? throw new ArgumentNullException(nameof(info));
    }
}
