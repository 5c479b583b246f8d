/*
 * Shows the update install step and moves the message box on when the view model reports a result.
 * Results are observed on the main-thread scheduler before any view is built. A failed install
 * shows an information view with a generic install error title. Its retry opens a new install
 * popup and its dismiss closes the box. A successful install opens the restart popup.
 */
using System;
using System.Reactive.Linq;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.ViewModels.Update;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.Views.Update
{
    public partial class UpdateApplicationInstallPopup
    {
        public UpdateApplicationInstallPopup(IServiceProvider serviceProvider, UpdateApplicationInstallViewModel viewModel)
            : base(viewModel)
        {
            // Checked before InitializeComponent, so a null provider throws before any UI is
            // created.
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            InitializeComponent();
            // Both services are resolved once here and captured by the handlers, including the
            // retry closure that builds the next popup.
            var mediator = serviceProvider.GetRequiredService<DORNEVAN.Mediator.MediatorService>();
            var mainWindow = serviceProvider.GetRequiredService<IMainWindow>();
            // ObserveOn makes the views below get created and switched on the main-thread
            // scheduler, whatever thread emits the result.
            ViewModel.CanGoNext
                     .ObserveOn(TaskEx.MainThreadScheduler)
                     .Subscribe(v =>
                      {
                          if (v.Status != UpdateInstallStatus.Success)
                          {
                              // Unlike the download step, every non-success status maps to the
                              // same generic title.
                              var viewModel = new UpdateInformationViewModel(v.Info, AppBase.Update.UpdateInstallErrorGenericFailureTitle);
                              // Subscriptions go to the information view model, so they end with
                              // that view model and not with this popup.
                              viewModel.TryAgainCommand
                                       .AsObservable()
                                       .Subscribe(d =>
                                        {
                                            var viewModel = new UpdateApplicationInstallViewModel(mediator, d);
                                            mainWindow.SwitchToMessageBox(() => new UpdateApplicationInstallPopup(serviceProvider, viewModel));
                                        })
                                       .DisposeWithin(viewModel.RegisterSubscription);
                              viewModel.DismissCommand
                                       .AsObservable()
                                       .Subscribe(_ =>
                                        {
                                            mainWindow.CloseMessageBox();
                                        })
                                       .DisposeWithin(viewModel.RegisterSubscription);
                              mainWindow.SwitchToMessageBox(() => new UpdateInformationView(viewModel));
                          }
                          else
                          {
                              // Success skips any information view and goes straight to the
                              // restart prompt.
                              var viewModel = new UpdateApplicationRestartViewModel(mediator);
                              mainWindow.SwitchToMessageBox(() => new UpdateApplicationRestartPopup(viewModel));
                          }
                      })
                     .DisposeWithin(RegisterLongLifeSubscription);
        }
    }
}
