/*
 * Shows the final update step. RestartNowButtonClick restarts the application through
 * InternalUpdateLogic, and the view model is only passed to the base view.
 */
using System.Windows;
using DORNEVAN.Presentation.Wpf.Common;
using DORNEVAN.Presentation.Wpf.ViewModels.Update;
using DORNEVAN.Reactive.Ui.Wpf;

namespace DORNEVAN.Presentation.Wpf.Views.Update
{
    public partial class UpdateApplicationRestartPopup
    {
        public UpdateApplicationRestartPopup(UpdateApplicationRestartViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }

        private void RestartNowButtonClick(object sender, RoutedEventArgs e)
        {
            InternalUpdateLogic.RestartApplication();
        }
    }
}
