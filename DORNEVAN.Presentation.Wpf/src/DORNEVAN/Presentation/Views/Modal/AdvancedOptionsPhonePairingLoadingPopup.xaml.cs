/*
 * Shows the phone-pairing progress page for PhonesPairingModeViewModel. It lets a modal host react
 * to each PhonePairingModeResult that the view model's CanGoNext stream emits.
 */
using System;

using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions;
using DORNEVAN.Presentation.Wpf.Views;
using DORNEVAN.Reactive.Ui.Wpf;

namespace DORNEVAN.Presentation.Views.Modal
{
    /// <summary>
    /// Interaction logic for AdvancedOptionsPhonePairingLoadingPopup.xaml
    /// </summary>
    public partial class AdvancedOptionsPhonePairingLoadingPopup : ReactivePageView<PhonesPairingModeViewModel>, IModalCanGoNext<PhonePairingModeResult>
    {
        public AdvancedOptionsPhonePairingLoadingPopup(PhonesPairingModeViewModel viewModel) : base(viewModel)
        {
            this.InitializeComponent();
        }

        public void SubscribeInplaceForCanGoNext(Action<PhonePairingModeResult> subscription)
        {
            if (subscription is null)
            {
                throw new ArgumentNullException(nameof(subscription));
            }

            // The subscription is tied to the view's long-life registration rather than returned,
            // so the caller cannot dispose it separately.
            this.ViewModel.CanGoNext
                .Subscribe(subscription)
                .DisposeWithin(this.RegisterLongLifeSubscription);
        }
    }
}
