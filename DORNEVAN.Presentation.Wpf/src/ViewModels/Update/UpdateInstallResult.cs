/*
 * Immutable pairing of an install status with its update. A null info throws
 * ArgumentNullException, and the status is accepted unchecked.
 */
using System;
using DORNEVAN.Bussiness.Domain.AppUpdate;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Update;

public class UpdateInstallResult
{
    public UpdateInfo Info { get; }
    public UpdateInstallStatus Status { get; }

    public UpdateInstallResult(UpdateInstallStatus status, UpdateInfo info)
    {
        Status = status;
        Info   = info ?? throw new ArgumentNullException(nameof(info));
    }
}
