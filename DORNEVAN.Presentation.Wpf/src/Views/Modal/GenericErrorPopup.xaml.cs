/*
 * Shows an error modal whose title, main text and button label follow the description's
 * observables, while the icon geometry is set once at construction. Each subscription is handed to
 * the view's long-life registration, and callers receive the view model's result through
 * SubscribeInplaceForCanGoNext.
 */
using System;
using System.Windows.Controls;
using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.Controls;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Reactive.Ui.Wpf;

namespace DORNEVAN.Presentation.Wpf.Views.Modal
{
    public partial class GenericErrorPopup : IModalCanGoNext<ModalResult>
    {
        public GenericErrorPopup(AbstractExecutingMessageBoxViewModel viewModel, GenericModalDesc desc)
            : base(viewModel)
        {
            InitializeComponent();
            desc.Title
                .Subscribe(e => TitleText.Text = e)
                .DisposeWithin(RegisterLongLifeSubscription);
            desc.MainText
                .Subscribe(e => MainText.Text = e)
                .DisposeWithin(RegisterLongLifeSubscription);
            desc.ButtonText
                .Subscribe(e => Button.Content = e)
                .DisposeWithin(RegisterLongLifeSubscription);
            Icon.Data = IconDataFactory.GetGeometry(desc.Icon);
        }

        public void SubscribeInplaceForCanGoNext(Action<ModalResult> subscription)
        {
            // A null handler throws here, before anything subscribes to the view model's stream.
            if (subscription == null)
                throw new ArgumentNullException(nameof(subscription));
            ViewModel.CanGoNext
                     .Subscribe(subscription)
                     .DisposeWithin(RegisterLongLifeSubscription);
        }
    }
}
