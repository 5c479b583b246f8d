/*
 * Installs a downloaded update when the view appears and reports an UpdateInstallResult through
 * CanGoNext. The outcome is reduced to Success or Failure, and the same update info goes into both
 * results. The mediator and update info are checked for null at construction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.AppUpdate;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Update;

public class UpdateApplicationInstallViewModel : AbstractExecutingViewModelWithCustomResult<UpdateInstallResult>
{
    private readonly MediatorService mediator;
    private readonly UpdateInfo updateInfo;

    public UpdateApplicationInstallViewModel(MediatorService mediator, UpdateInfo updateInfo)
    {
        this.mediator   = mediator ?? throw new ArgumentNullException(nameof(mediator));
        this.updateInfo = updateInfo ?? throw new ArgumentNullException(nameof(updateInfo));
    }

    protected override async Task<UpdateInstallResult> ExecuteActionAsync(CancellationToken cancellationToken)
    {
        // A token cancelled before the call returns Failure without starting the install.
        if (cancellationToken.IsCancellationRequested)
        {
            return new UpdateInstallResult(UpdateInstallStatus.Failure, updateInfo);
        }

        var installation = await mediator.InstallUpdateAsync(updateInfo, cancellationToken)
                                         .FreeContext();

        // Only the single success status maps to Success. Any other installation status becomes
        // Failure.
        if (installation.Status != InstallUpdateStatus.Sucess)
        {
            return new UpdateInstallResult(UpdateInstallStatus.Failure, updateInfo);
        }

        return new UpdateInstallResult(UpdateInstallStatus.Success, updateInfo);
    }
}
