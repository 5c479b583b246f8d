using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions;

namespace DORNEVAN.Presentation.Wpf.Views.Modal
{
    /// <summary>
    /// Interaction logic for LearningModeLoadingPopup.xaml
    /// </summary>
    [PublicAPI]
    [SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
    public partial class LearningModeLoadingPopup : DORNEVAN.Reactive.Ui.Wpf.ReactivePageView<IgnoreButtonLearningSwitchExecutingViewModel>,
                                                    IModalCanGoNext<IgnoreButtonResponse>
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="desc">популап функции обучения</param>
        public LearningModeLoadingPopup(IgnoreButtonLearningSwitchExecutingViewModel viewModel, LoadingModalDesc desc) : base(viewModel)
        {
            // Named parts must exist before the subscriptions below write to them, so
            // initialization has to come first.
            InitializeComponent();

            // Title
            //
            desc.Title
                .Subscribe(e => TitleText.Text = e)
                .DisposeWithin(RegisterLongLifeSubscription);

            // MainText
            //
            desc.MainText
                .Subscribe(e => CurrentStatusText.Text = e)
                .DisposeWithin(RegisterLongLifeSubscription);
        }

        /// <inheritdoc />
        public void SubscribeInplaceForCanGoNext(Action<IgnoreButtonResponse> subscription)
        {
            // Reject null at once instead of letting the failure surface later inside the reactive
            // pipeline.
            if (subscription is null) throw new ArgumentNullException(nameof(subscription));

            // Each call adds another subscription that lasts for the view's lifetime, so calling
            // twice delivers every result twice.
            ViewModel.CanGoNext
                .Subscribe(subscription)
                .DisposeWithin(RegisterLongLifeSubscription);
        }
    }
}
