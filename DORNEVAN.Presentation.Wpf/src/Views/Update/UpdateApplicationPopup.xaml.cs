/*
 * Shows the offer to update and routes the user's choice. The later command closes the message
 * box. The now command replaces the box with a download popup for the chosen update. The main
 * window is resolved once at construction, while the mediator is resolved each time an update is
 * started.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.Common;
using DORNEVAN.Presentation.Wpf.ViewModels.Update;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.Views.Update
{
    public partial class UpdateApplicationPopup
    {
        private readonly IServiceProvider serviceProvider;
        private readonly IMainWindow mainWindow;

        public UpdateApplicationPopup(IServiceProvider serviceProvider, UpdateApplicationViewModel viewModel)
            : base(viewModel)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            // Resolved and kept here because both command handlers use it.
            mainWindow = serviceProvider.GetRequiredService<IMainWindow>();
            InitializeComponent();
            ViewModel.OnUpdateLaterCommand
                     .Subscribe(DismissUpdateCommandHandler)
                     .DisposeWithin(RegisterLongLifeSubscription);
            ViewModel.OnUpdateNowCommand
                     .Subscribe(GoToUpdateCommandHandler)
                     .DisposeWithin(RegisterLongLifeSubscription);
        }

        private void DismissUpdateCommandHandler(Unit unit)
        {
            mainWindow.CloseMessageBox();
        }

        /// <summary>
        /// Receives the update info from the now command and passes it to a new download view
        /// model.
        /// </summary>
        private void GoToUpdateCommandHandler(UpdateInfo updateInfo)
        {
            var mediator = serviceProvider.GetRequiredService<DORNEVAN.Mediator.MediatorService>();
            var viewModel = new UpdateApplicationDownloadViewModel(mediator, updateInfo);
            // Creating the popup inside the factory lets the main window construct it when it
            // switches.
            mainWindow.SwitchToMessageBox(() => new UpdateApplicationDownloadPopup(serviceProvider, viewModel));
        }
    }
}
