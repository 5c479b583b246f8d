/*
 * Shows a loading modal whose title and status line follow the description's observables for as
 * long as the view lives. The MainText stream feeds the CurrentStatusText element, and there is no
 * button or icon. Callers get the view model's result through SubscribeInplaceForCanGoNext.
 */
using System;
using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Reactive.Ui.Wpf;

namespace DORNEVAN.Presentation.Wpf.Views.Modal
{
    public partial class GenericLoadingPopup : IModalCanGoNext<ModalResult>
    {
        public GenericLoadingPopup(AbstractExecutingViewModel viewModel, LoadingModalDesc desc)
            : base(viewModel)
        {
            InitializeComponent();
            desc.Title
                .Subscribe(e => TitleText.Text = e)
                .DisposeWithin(RegisterLongLifeSubscription);
            desc.MainText
                .Subscribe(e => CurrentStatusText.Text = e)
                .DisposeWithin(RegisterLongLifeSubscription);
        }

        public void SubscribeInplaceForCanGoNext(Action<ModalResult> subscription)
        {
            if (subscription == null)
                throw new ArgumentNullException(nameof(subscription));
            // Each call adds a separate subscription, held under the long-life registration.
            ViewModel.CanGoNext
                     .Subscribe(subscription)
                     .DisposeWithin(RegisterLongLifeSubscription);
        }
    }
}
