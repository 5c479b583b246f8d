using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;

using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;

namespace DORNEVAN.Presentation.Wpf.Views.Modal;

/// <summary>
/// Popup вывода окна обработки штрихкода
/// </summary>
[PublicAPI]
[SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
[SuppressMessage("ReSharper", "RedundantBaseConstructorCall")]
public partial class PairTagsPopup : DORNEVAN.Reactive.Ui.Wpf.ReactiveBindlessPageView,
                                     IModalCanGoNext<ModalResult>
{
    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="desc">Описание текстов</param>
    public PairTagsPopup(PairTagsDesc desc) : base()
    {
        // Named parts are created here; the title and text subscriptions below depend on them.
        InitializeComponent();

        // Title
        //
        desc.Title
            .Subscribe(e => PART_Title.Text = e)
            .DisposeWithin(RegisterLongLifeSubscription);

        // Text
        //
        desc.Text
            .Subscribe(e => PART_Text.Text = e)
            .DisposeWithin(RegisterLongLifeSubscription);

        // Events
        //
        buttonClickObservable = Observable.FromEvent<RoutedEventHandler, RoutedEventArgs>
        (
            h => (sender, e) => h(e),
            h => ExitButton.Click += h,
            h => ExitButton.Click -= h
        );
    }

    /// <inheritdoc />
    public void SubscribeInplaceForCanGoNext(Action<ModalResult> subscription)
    {
        if (subscription is null) throw new ArgumentNullException(nameof(subscription));

        // Any click on the exit button reports success; this popup has no other outcome.
        buttonClickObservable.Subscribe(_ => subscription(ModalResult.Success))
                             .DisposeWithin(RegisterLongLifeSubscription);
    }

    // Events
    //
    public readonly IObservable<RoutedEventArgs> buttonClickObservable;
}
