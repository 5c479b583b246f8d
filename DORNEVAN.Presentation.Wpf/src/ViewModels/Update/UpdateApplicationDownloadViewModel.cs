/*
 * Downloads an application update, then checks its integrity, once the view appears, and reports
 * an UpdateDownloadResult through the base class's CanGoNext. While the download runs, progress
 * notifications from the mediator are copied into three properties. These start at zero and notify
 * on the main thread. The mediator and update info must be non-null, and every result carries that
 * same update info.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.AppUpdate;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Presentation.Wpf.ViewModels.Update;

public class UpdateApplicationDownloadViewModel : AbstractExecutingViewModelWithCustomResult<UpdateDownloadResult>
{
    private readonly MediatorService mediator;
    private readonly LightweightObservableTwoWayProperty<uint> percentageProperty;
    private readonly LightweightObservableTwoWayProperty<long> bytesDownloadedProperty;
    private readonly LightweightObservableTwoWayProperty<long> bytesRemainingProperty;
    /// <summary>
    /// The update this instance downloads and checks. It goes unchanged into every
    /// UpdateDownloadResult.
    /// </summary>
    private readonly UpdateInfo updateInfo;

    public UpdateApplicationDownloadViewModel(MediatorService mediator, UpdateInfo updateInfo)
    {
        this.mediator      = mediator ?? throw new ArgumentNullException(nameof(mediator));
        this.updateInfo    = updateInfo ?? throw new ArgumentNullException(nameof(updateInfo));
        percentageProperty = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(0U, PropertyMode.Multicast).DisposeWithin(RegisterSubscription);
        bytesDownloadedProperty = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(0L, PropertyMode.Multicast)
                                                 .DisposeWithin(RegisterSubscription);
        bytesRemainingProperty = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(0L, PropertyMode.Multicast).DisposeWithin(RegisterSubscription);
        // Each accepted notification overwrites all three values together. A notification flagged
        // SkipData changes none of them, so they keep their last values (0 before the first
        // data-carrying notification).
        mediator.ObserveNotifications<DownloadProgressCommand>(cmd =>
                                                               {
                                                                   if (cmd.SkipData)
                                                                   {
                                                                       return;
                                                                   }

                                                                   percentageProperty.Value      = cmd.Percentage;
                                                                   bytesDownloadedProperty.Value = cmd.TotalBytesRead;
                                                                   bytesRemainingProperty.Value  = cmd.TotalDownloadSize;
                                                               })
                .DisposeWithin(RegisterSubscription);
    }

    public IObservableOneWayProperty<uint> Percentage => percentageProperty;

    public IObservableOneWayProperty<long> BytesDownloaded => bytesDownloadedProperty;

    public IObservableOneWayProperty<long> BytesRemaining => bytesRemainingProperty;

    protected override async Task<UpdateDownloadResult> ExecuteActionAsync(CancellationToken cancellationToken)
    {
        // An already-cancelled token yields Failure without any mediator call.
        if (cancellationToken.IsCancellationRequested)
        {
            return new UpdateDownloadResult(UpdateDownloadStatus.Failure, updateInfo);
        }

        var updateCheck = await mediator.DownloadUpdateAsync(updateInfo, cancellationToken)
                                        .FreeContext();

        // Only the Failure status stops here. Any other download status goes on to the integrity
        // check.
        if (updateCheck.Status == DownloadStatus.Failure)
        {
            return new UpdateDownloadResult(UpdateDownloadStatus.Failure, updateInfo);
        }

        var checksumIsValid = await mediator.CheckUpdateIntegrityAsync(updateInfo, cancellationToken)
                                            .FreeContext();

        if (!checksumIsValid.IsValid)
        {
            // A failed integrity check gets its own status, CrcCheckFailure, kept apart from a
            // failed download.
            return new UpdateDownloadResult(UpdateDownloadStatus.CrcCheckFailure, updateInfo);
        }

        // Success requires both a non-Failure download and a valid integrity check.
        return new UpdateDownloadResult(UpdateDownloadStatus.Success, updateInfo);
    }
}
