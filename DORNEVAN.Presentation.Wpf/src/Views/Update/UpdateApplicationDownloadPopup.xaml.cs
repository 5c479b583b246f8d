/*
 * Shows the update download step and, when the view model reports a result, replaces itself in the
 * main window's message box with the next step. A failed download leads to an information view
 * with a localized error title. Its retry starts a fresh download popup and its dismiss closes the
 * box. A successful download leads to the install popup. The provider is kept and services are
 * resolved only when a result arrives.
 */
using System;
using System.Reactive.Linq;
using DORNEVAN.Common;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.ViewModels.Update;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.Views.Update
{
    public partial class UpdateApplicationDownloadPopup
    {
        private readonly IServiceProvider serviceProvider;
        public UpdateApplicationDownloadPopup(IServiceProvider serviceProvider, UpdateApplicationDownloadViewModel viewModel)
            : base(viewModel)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            InitializeComponent();
            ViewModel.CanGoNext
                     .Subscribe(CanGoNextSubscription)
                     .DisposeWithin(RegisterLongLifeSubscription);
        }

        /// <summary>
        /// Runs for each CanGoNext emission, and it looks up the main window and mediator again on
        /// each run.
        /// </summary>
        private void CanGoNextSubscription(UpdateDownloadResult result)
        {
            var mainWindow = serviceProvider.GetRequiredService<IMainWindow>();
            var mediator = serviceProvider.GetRequiredService<DORNEVAN.Mediator.MediatorService>();
            if (result.Status != UpdateDownloadStatus.Success)
            {
                // Only Failure and CrcCheckFailure get their own titles; any other non-success
                // status gets the unknown-failure title.
                var errorCode = ConvertErrorCodeToI18N(result.Status);

                var viewModel = new UpdateInformationViewModel(result.Info, errorCode);
                // Both command subscriptions are registered on the information view model rather
                // than on this view, which the switch below replaces.
                viewModel.TryAgainCommand
                         .Subscribe(v =>
                          {
                              // Retry builds a new download view model from the info the command
                              // emits, so each attempt gets its own view model and popup.
                              var viewModel = new UpdateApplicationDownloadViewModel(mediator, v);
                              mainWindow.SwitchToMessageBox(() => new UpdateApplicationDownloadPopup(serviceProvider, viewModel));
                          })
                         .DisposeWithin(viewModel.RegisterSubscription);
                viewModel.DismissCommand
                         .Subscribe(_ =>
                          {
                              mainWindow.CloseMessageBox();
                          })
                         .DisposeWithin(viewModel.RegisterSubscription);
                // The factory lambda lets the main window construct the view; the view model is
                // built beforehand and captured.
                mainWindow.SwitchToMessageBox(() => new UpdateInformationView(viewModel));
            }
            else
            {
                var viewModel = new UpdateApplicationInstallViewModel(mediator, result.Info);
                mainWindow.SwitchToMessageBox(() => new UpdateApplicationInstallPopup(serviceProvider, viewModel));
            }
        }

        private static string ConvertErrorCodeToI18N(UpdateDownloadStatus status)
        {
            return status switch
                   {
                       UpdateDownloadStatus.Failure         => AppBase.Update.UpdateDownloadErrorHttpFailureTitle,
                       UpdateDownloadStatus.CrcCheckFailure => AppBase.Update.UpdateDownloadErrorCrcFailureTitle,
                       _                                    => AppBase.Update.UpdateDownloadErrorUnknownFailureTitle
                   };
        }
    }
}
