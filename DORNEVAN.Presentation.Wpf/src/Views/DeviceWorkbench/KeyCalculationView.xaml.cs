/*
 * Hosts the key calculation start page and its two flyouts: one opens the calculation progress
 * view, the other starts remote autostart learning. Learning runs inside a loading popup in the
 * main window's message box area. Its result is then shown as a success, failure or
 * StartLearningUser1 popup, and confirming that popup closes the message box. The start
 * calculation button is enabled only while the view model allows a run.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.Controls;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.KeyCalculation;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Presentation.Wpf.Views.Help;
using DORNEVAN.Presentation.Wpf.Views.Modal;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;
using ModernWpf.Controls;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench
{
    /// <summary>
    /// Представление для запуска расчета кода допуска.
    /// </summary>
    public partial class KeyCalculationView : ReactivePageView<KeyCalculationStatusViewModel>
    {
        /// <summary>
        /// The descriptors are static and shared by all instances. Their texts are observables tied
        /// to the current culture rather than fixed strings.
        /// </summary>
        private static readonly LoadingModalDesc StartLearningLoad = new LoadingModalDesc(
      CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.RemoteAutostartLearningTitle),
      CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle));

        private static readonly GenericModalDesc StartLearningFailure = new GenericModalDesc(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.KeyCalculationRemoteAutostartLearnTitleText),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.KeyCalculationRemoteAutostartLearnFailureText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle));

        /// <summary>
        /// Shown for every learning result other than Success or Failure.
        /// </summary>
        private static readonly GenericModalDesc StartLearningUser1 = new GenericModalDesc(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.KeyCalculationRemoteAutostartLearnTitleText),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.KeyCalculationRemoteAutostartLearnNotSupportedText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle));

        private static readonly GenericModalDesc StartLearningSuccess = new GenericModalDesc(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.KeyCalculationRemoteAutostartLearnTitleText),
            IconKinds.InformationOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.KeyCalculationRemoteAutostartLearnSuccessText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle));

        private readonly IServiceProvider serviceProvider;
        private readonly IMainWindow mainWindow;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public KeyCalculationView(IServiceProvider serviceProvider, KeyCalculationStatusViewModel viewModel)
            : base(viewModel)
        {
            // The explicit null check fails before the provider is used; GetRequiredService then
            // throws if no main window is registered.
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            mainWindow = this.serviceProvider.GetRequiredService<IMainWindow>();

            InitializeComponent();

            // Observed on the main thread because WPF controls may only be changed from the thread
            // that owns them.
            ViewModel.CanRunCalculation.ObserveOn(TaskEx.MainThreadScheduler)
                .Subscribe(v => PART_KeyCalculationStartCalculationButton.IsEnabled = v)
                .DisposeWithin(RegisterLongLifeSubscription);
        }

        private void ButtonStartLeaningFlyoutClick(object sender, RoutedEventArgs e)
        {
            // Resolved once per click and captured by the popup factory below.
            var viewModel = serviceProvider.GetService<RemoteAutoStartLearningExecutingViewModel>();
            mainWindow.SwitchToMessageBox(() =>
            {
                var popup = new GenericLoadingPopup(viewModel, StartLearningLoad);
                // Success selects the success descriptor and Failure the failure one. Any other
                // result falls through to StartLearningUser1.
                popup.SubscribeInplaceForCanGoNext(result => Show(result == ModalResult.Success
                    ? StartLearningSuccess
                    : result == ModalResult.Failure ? StartLearningFailure : StartLearningUser1));
                // The flyout is hidden while the loading popup is being built, so it does not stay
                // open over the message box.
                CloseStartLearningFlyout();
                return popup;
            });

            // Replaces the current message box with a result popup backed by a fresh message box
            // view model; confirming it closes the message box.
            void Show(GenericModalDesc desc)
            {
                var messageBoxViewModel = new SimpleExecutingMessageBoxViewModel();
                mainWindow.SwitchToMessageBox(() =>
                {
                    var popup = new GenericErrorPopup(messageBoxViewModel, desc);
                    popup.SubscribeInplaceForCanGoNext(_ => mainWindow.CloseMessageBox());
                    return popup;
                });
            }


        }

        private void ButtonExitStartLeaningFlyoutClick(object sender, RoutedEventArgs e)
        {
            CloseStartLearningFlyout();
        }

        private void CloseStartLearningFlyout()
        {
            // The pattern match makes this do nothing when the button has no flyout attached or
            // the attached one is not a Flyout.
            if (FlyoutService.GetFlyout(PART_KeyCalculationStartLeaningButton) is Flyout flyout)
            {
                flyout.Hide();
            }
        }

        private void ButtonStartCalculationFlyoutClick(object sender, RoutedEventArgs e)
        {
            // The progress view is resolved from the container through a factory handed to the
            // main window, and the flyout is closed after navigation is requested.
            mainWindow.SwitchToView(() => serviceProvider.GetService<KeyCalculationCalculateView>());
            CloseStartCalculationFlyout();
        }

        private void ButtonExitStartCalculationFlyoutClick(object sender, RoutedEventArgs e)
        {
            CloseStartCalculationFlyout();
        }

        private void CloseStartCalculationFlyout()
        {
            if (FlyoutService.GetFlyout(PART_KeyCalculationStartCalculationButton) is Flyout flyout)
            {
                flyout.Hide();
            }
        }

        private void HyperlinkButtonClick(object sender, RoutedEventArgs e)
        {
            // The help page is built directly with the main window rather than resolved from the
            // container.
            mainWindow.SwitchToView(() => new KeyCalculationHelp(mainWindow));
        }
    }
}
