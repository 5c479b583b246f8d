using System;
using System.Diagnostics.CodeAnalysis;

using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions;

namespace DORNEVAN.Presentation.Wpf.Views.Modal;

/// <summary>
/// Interaction logic for TimerExecutionPopup.xaml
/// </summary>
[PublicAPI]
[SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
public partial class TimerExecutionPopup : DORNEVAN.Reactive.Ui.Wpf.ReactivePageView<IgnoreButtonLearningPopupCancelableViewModel>,
                                           IModalCanGoNext<IgnoreButtonLearningResult>
{
    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="viewModel"></param>
    public TimerExecutionPopup(IgnoreButtonLearningPopupCancelableViewModel viewModel) : base(viewModel)
    {
        // This popup takes no text description; everything shown comes from the view model
        // bindings.
        InitializeComponent();
    }

    /// <inheritdoc />
    public void SubscribeInplaceForCanGoNext(Action<IgnoreButtonLearningResult> subscription)
    {
        if (subscription is null) throw new ArgumentNullException(nameof(subscription));

        // A null subscription is rejected above; each call here stays attached for the whole view
        // lifetime.
        ViewModel.CanGoNext
                 .Subscribe(subscription)
                 .DisposeWithin(RegisterLongLifeSubscription);
    }
}
