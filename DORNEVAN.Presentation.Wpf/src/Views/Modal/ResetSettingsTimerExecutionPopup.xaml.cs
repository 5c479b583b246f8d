using System;
using System.Diagnostics.CodeAnalysis;

using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;

namespace DORNEVAN.Presentation.Wpf.Views.Modal;

/// <summary>
/// Interaction logic for ResetSettingsTimerExecutionPopup.xaml
/// </summary>
[PublicAPI]
[SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
public partial class ResetSettingsTimerExecutionPopup : DORNEVAN.Reactive.Ui.Wpf.ReactivePageView<ResetSettingsBaseExecutingViewModel>,
                                                        IModalCanGoNext<ModalResult>
{
    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="viewModel"></param>
    /// <param name="desc"></param>
    public ResetSettingsTimerExecutionPopup(ResetSettingsBaseExecutingViewModel viewModel, LoadingModalDesc desc) : base(viewModel)
    {
        // Controls must exist before the label contents are set by the subscriptions that follow.
        InitializeComponent();

        // Title
        //
        desc.Title
            .Subscribe(e => TitleText.Content = e)
            .DisposeWithin(RegisterLongLifeSubscription);

        // MainText
        //
        desc.MainText
            .Subscribe(e => CurrentStatusText.Content = e)
            .DisposeWithin(RegisterLongLifeSubscription);
    }

    /// <inheritdoc />
    public void SubscribeInplaceForCanGoNext(Action<ModalResult> subscription)
    {
        if (subscription is null) throw new ArgumentNullException(nameof(subscription));

        // Results come only from the view model; repeated calls stack extra lifetime
        // subscriptions.
        ViewModel.CanGoNext
            .Subscribe(subscription)
            .DisposeWithin(RegisterLongLifeSubscription);
    }
}
