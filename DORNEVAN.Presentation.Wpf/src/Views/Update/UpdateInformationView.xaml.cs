/*
 * Displays an update information view model; its retry and dismiss commands are subscribed by the
 * popups that create it.
 */
using DORNEVAN.Presentation.Wpf.ViewModels.Update;
using DORNEVAN.Reactive.Ui.Wpf;

namespace DORNEVAN.Presentation.Wpf.Views.Update
{
    public partial class UpdateInformationView
    {
        public UpdateInformationView(UpdateInformationViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
