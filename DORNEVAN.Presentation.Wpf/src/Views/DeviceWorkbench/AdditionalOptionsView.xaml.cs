/*
 * Code-behind for the device workbench's advanced options page. Each Continue handler runs a
 * device operation through a chain of modal popups, and each Exit handler only closes its
 * confirmation flyout. A Continue handler resolves an executing view model from the service
 * provider and passes mainWindow a factory. That factory builds a loading popup, subscribes to its
 * outcome, hides the flyout and returns the popup. When the outcome arrives, the handler picks one
 * of the static descriptions below and opens a result popup the same way; its callback closes the
 * message box or, for some flows, detaches from the device and goes to device detection.
 */
using System;
using System.Windows;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Common.Async;
using DORNEVAN.I18N;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.ViewModels.DeviceWorkbench.AdvancedOptions;
using DORNEVAN.Presentation.Views.Modal;
using DORNEVAN.Presentation.Wpf.Controls;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions;
using DORNEVAN.Presentation.Wpf.ViewModels.Modal;
using DORNEVAN.Presentation.Wpf.Views.Modal;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;
using ModernWpf.Controls;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench;

public partial class AdditionalOptionsView : ReactivePageView<AdvancedOptionsViewModel>
{
    /// <summary>
    /// The descriptions below are static readonly, so they are built once for the type and shared
    /// by every instance of this page. Each text is passed as a lambda to ObserveI18n on the
    /// current culture rather than as a fixed string. A LoadingModalDesc takes a title and a wait
    /// message; this one is shown while the reset-user-settings operation runs.
    /// </summary>
    private static readonly LoadingModalDesc ResetUserSettingsLoadingModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetUserSettingsTitleText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// GenericModalDesc takes title, icon, message and button caption, in that order. The
    /// reset-user-settings flow picks this one when the outcome is neither Cancelled nor Success,
    /// so any other ModalResult ends here.
    /// </summary>
    private static readonly GenericModalDesc ResetUserSettingsFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetUserSettingsTitleText),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetUserSettingsFailureText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Picked when the reset-user-settings popup reports ModalResult.Cancelled. The message comes
    /// from the DeviceWorkbench texts and is shared with ResetAllSettingsTimeout; the title stays
    /// the reset-user one.
    /// </summary>
    private static readonly GenericModalDesc ResetUserSettingsTimeout =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetUserSettingsTitleText),
            IconKinds.Alert,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsResetSettingsTimeoutTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Picked only for ModalResult.Success in the reset-user-settings flow, and shown through the
    /// same GenericErrorPopup as the failure cases.
    /// </summary>
    private static readonly GenericModalDesc ResetUserSettingsSuccess =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetUserSettingsTitleText),
            IconKinds.InformationOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetUserSettingsSuccessText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Wait popup for the reset-all-settings operation; it shares the wait message with every other
    /// loading description here.
    /// </summary>
    private static readonly LoadingModalDesc ResetAllSettingsLoadingModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetAllSettingsTitleText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// Fallback for reset-all-settings: any ModalResult other than Cancelled or Success selects it.
    /// </summary>
    private static readonly GenericModalDesc ResetAllSettingsFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetAllSettingsTitleText),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetAllSettingsFailureText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Cancelled outcome of reset-all-settings; the same timeout message as the user-settings
    /// variant, under the reset-all title.
    /// </summary>
    private static readonly GenericModalDesc ResetAllSettingsTimeout =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetAllSettingsTitleText),
            IconKinds.Alert,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsResetSettingsTimeoutTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Success outcome of reset-all-settings.
    /// </summary>
    private static readonly GenericModalDesc ResetAllSettingsSuccess =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetAllSettingsTitleText),
            IconKinds.InformationOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ResetAllSettingsSuccessText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Key fob pairing uses PairTagsTitle for both its loading and failure popups; only the failure
    /// message is specific to key fobs.
    /// </summary>
    private static readonly LoadingModalDesc KeyFobsPairingModeLoadingModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PairTagsTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// Shown for any key fob pairing outcome other than ModalResult.Success.
    /// </summary>
    private static readonly GenericModalDesc KeyFobsPairingModeFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PairTagsTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsSwitchToKeyFobsPairingModeFailureText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    private static readonly LoadingModalDesc PhonesPairingModeLoadingModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PairTagsTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// Shown when the phone pairing popup returns a zero Result or a zero Radio.
    /// </summary>
    private static readonly GenericModalDesc PhonesPairingModeFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PairTagsTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsSwitchToPhonesPairingModeFailureText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    private static readonly GenericModalDesc PhonesPairingModeSuccess =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PairTagsTitle),
            IconKinds.Information,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PairingPhonesSuccessText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Wait popup for the switch to service mode.
    /// </summary>
    private static readonly LoadingModalDesc ServiceModeLoadingModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeSwitchWarningTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// Unlike the other success descriptions, this one carries the AlertOutline icon. It is paired
    /// with ServiceModeExecutingMessageBoxViewModel rather than the simple message box view model.
    /// </summary>
    private static readonly GenericModalDesc ServiceModeSuccess =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeSwitchWarningTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsSwitchToServiceModeSuccessTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Shown for any service mode outcome other than Success; dismissing it only closes the message
    /// box.
    /// </summary>
    private static readonly GenericModalDesc ServiceModeFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeSwitchWarningTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ServiceModeSwitchFailureText),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Shown by LearningModeLoadingPopup while the ignore-mode status is being read.
    /// </summary>
    private static readonly LoadingModalDesc IgnoreButtonLearningLoadingModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );


    /// <summary>
    /// Reached in two ways: the initial status is NotSupported, or the timer popup later reports
    /// IgnoreButtonLearningResult.NotSupported.
    /// </summary>
    private static readonly GenericModalDesc IgnoreButtonLearningNotSupported =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupNotSupportedTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Reached when the initial status is NotBlocked, or when the timer popup reports
    /// IgnoreButtonLearningResult.Failure.
    /// </summary>
    private static readonly GenericModalDesc IgnoreButtonLearningFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupNotInitializedTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Shown for any timer popup result other than Failure or NotSupported, so it also covers
    /// results that carry no specific meaning.
    /// </summary>
    private static readonly GenericModalDesc IgnoreButtonLearningExit =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupTitle),
            IconKinds.InformationOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupDoneTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// The clear-learned-buttons operation reuses the learning mode title for its wait popup and
    /// both of its result popups.
    /// </summary>
    private static readonly LoadingModalDesc IgnoreButtonsCleanModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// Chosen for any clean outcome other than ModalResult.Success.
    /// </summary>
    private static readonly GenericModalDesc IgnoreButtonsCleanFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModeCleanPopupFailureTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Chosen only when the clean operation returns ModalResult.Success.
    /// </summary>
    private static readonly GenericModalDesc IgnoreButtonsCleanSuccess =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModePopupTitle),
            IconKinds.InformationOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LearningModeCleanPopupSuccessTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Wait popup for panic button learning.
    /// </summary>
    private static readonly LoadingModalDesc PanicButtonLearnModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningModeTextTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// Shown for any panic button learning outcome other than Success.
    /// </summary>
    private static readonly GenericModalDesc PanicButtonLearnFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningModeTextTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningErrorTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Shown when panic button learning returns Success.
    /// </summary>
    private static readonly GenericModalDesc PanicButtonLearnSuccess =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningModeTextTitle),
            IconKinds.InformationOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningModeActivatedTextTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );


    /// <summary>
    /// Wait popup for clearing the learned panic button.
    /// </summary>
    private static readonly LoadingModalDesc PanicButtonCleanModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningResetTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// Every non-Success outcome of the panic button clean uses this one description; no other
    /// failure text is chosen.
    /// </summary>
    private static readonly GenericModalDesc PanicButtonCleanFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningResetTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningResetNotSupportedTextTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Success outcome of the panic button clean.
    /// </summary>
    private static readonly GenericModalDesc PanicButtonCleanSuccess =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningResetTitle),
            IconKinds.InformationOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PanicButtonLearningResetSuccessTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Wait popup for user warning button learning; its title comes from the DeviceWorkbench texts,
    /// and only the wait message comes from the shared settings texts.
    /// </summary>
    private static readonly LoadingModalDesc UserWarningButtonLearnModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonTrainingHeaderTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// Any non-Success outcome of user warning button learning.
    /// </summary>
    private static readonly GenericModalDesc UserWarningButtonLearnFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonTrainingHeaderTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonStartDoneFailureTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Success outcome of user warning button learning.
    /// </summary>
    private static readonly GenericModalDesc UserWarningButtonLearnSuccess =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonTrainingHeaderTitle),
            IconKinds.InformationOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonStartDoneSuccessTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Wait popup for clearing the user warning button.
    /// </summary>
    private static readonly LoadingModalDesc UserWarningButtonCleanModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonCleanHeaderTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle)
        );

    /// <summary>
    /// Any non-Success outcome of the user warning button clean.
    /// </summary>
    private static readonly GenericModalDesc UserWarningButtonCleanFailure =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonCleanHeaderTitle),
            IconKinds.AlertOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonCleanDoneFailureTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// Success outcome of the user warning button clean.
    /// </summary>
    private static readonly GenericModalDesc UserWarningButtonCleanSuccess =
        new(
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonCleanHeaderTitle),
            IconKinds.InformationOutline,
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsUserWarningButtonCleanDoneSuccessTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle)
        );

    /// <summary>
    /// PairTagsDesc takes a title and a body text. This one is shown only after the key fob pairing
    /// operation returns Success.
    /// </summary>
    private static readonly PairTagsDesc KeyFobsPairingMode =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.RemoveTagsMessageTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.PairTagsModeText)
        );

    /// <summary>
    /// Chosen when the phone pairing result has Radio equal to RadioHidState.On.
    /// </summary>
    private static readonly PairTagsDesc PhonesPairingClassicMode =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsSwitchToPhonesPairingModeTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsSwitchToPhonePairingModeSuccessClassicText)
        );

    /// <summary>
    /// Chosen for any nonzero Radio value other than RadioHidState.On; a zero Radio never reaches
    /// it because that case goes to the failure popup.
    /// </summary>
    private static readonly PairTagsDesc PhonesPairingHidMode =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsSwitchToPhonesPairingModeTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsSwitchToPhonePairingModeSuccessHidText)
        );

    /// <summary>
    /// Wait popup for the DFU mode switch. Both DFU result popups below detach from the device when
    /// dismissed.
    /// </summary>
    private static readonly LoadingModalDesc DFUModeSwitchModal =
        new(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsDFUUpdateTitle),
            CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.LoadingPopupPleaseWaitTitle));

    /// <summary>
    /// Any non-Success DFU outcome; dismissing it still detaches and returns to device detection.
    /// </summary>
    private static readonly GenericModalDesc DFUModeSwitchFailure = new(
        CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsDFUUpdateTitle),
        IconKinds.AlertOutline,
        CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsDFUResultFailureText),
        CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle));

    /// <summary>
    /// Success outcome of the DFU switch.
    /// </summary>
    private static readonly GenericModalDesc DFUModeSwitchSuccess = new(
        CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsDFUUpdateTitle),
        IconKinds.InformationOutline,
        CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.DeviceWorkbench.AdvancedOptionsDFUResultSuccessText),
        CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.IglaSettings.ExitFromSetingsButtonTitle));

    /// <summary>
    /// Kept so each click can resolve a fresh executing view model; whether the instance is new
    /// each time depends on how it is registered.
    /// </summary>
    private readonly IServiceProvider serviceProvider;
    /// <summary>
    /// Hosts every popup: SwitchToMessageBox receives a factory, and CloseMessageBox and
    /// SwitchToDeviceDetection end the flows.
    /// </summary>
    private readonly IMainWindow mainWindow;
    /// <summary>
    /// Used to detach from the current device at the end of the key fob pairing and DFU flows, and
    /// handed to the ignore-button learning view model.
    /// </summary>
    private readonly MediatorService mediator;

    /// <summary>
    /// The view model goes to the reactive base page, and the other dependencies come from the
    /// provider.
    /// </summary>
    public AdditionalOptionsView(IServiceProvider serviceProvider,
        AdvancedOptionsViewModel viewModel)
        : base(viewModel)
    {
        // A null provider is rejected here, before any GetRequiredService call can fail on it.
        this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        // GetRequiredService throws InvalidOperationException when the service is not registered,
        // so a missing window or mediator stops construction before the XAML is loaded.
        mainWindow = serviceProvider.GetRequiredService<IMainWindow>();
        mediator = serviceProvider.GetRequiredService<MediatorService>();

        // Called after the fields are set, so handlers wired up in XAML always find them assigned.
        InitializeComponent();
    }

    /// <summary>
    /// Reset-user-settings flow. The timer popup runs the operation, and its ModalResult picks one
    /// of three result descriptions for a follow-up popup.
    /// </summary>
    private void ButtonContinueResetUserSettingsClick(object sender, RoutedEventArgs e)
    {
        // Resolved outside the factory, at click time, then captured by the lambda.
        var viewModel = serviceProvider.GetRequiredService<ResetUserSettingsExecutingViewModel>();
        // The factory builds, wires and returns the loading popup; the flyout is also hidden from
        // inside it.
        mainWindow.SwitchToMessageBox(() =>
        {
            // ResetSettingsTimerExecutionPopup is used for both reset flows, which are the only
            // ones that separate a Cancelled outcome (timeout) from other failures.
            var result = new ResetSettingsTimerExecutionPopup(viewModel, ResetUserSettingsLoadingModal);
            // The callback parameter shadows the popup variable. Inside it, result is the
            // ModalResult, not the popup.
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Three-way choice, for example Cancelled gives Timeout and Success gives Success.
                // Every other value, including ones added to ModalResult later, gives Failure.
                var desc = result == ModalResult.Cancelled
                    ? ResetUserSettingsTimeout
                    : result == ModalResult.Success
                        ? ResetUserSettingsSuccess
                        : ResetUserSettingsFailure;

                // The result popup gets a plain message box view model, because it only needs to
                // be dismissed.
                var wvm = new SimpleExecutingMessageBoxViewModel();
                mainWindow.SwitchToMessageBox(() =>
                {
                    // GenericErrorPopup shows success and failure alike; the description alone
                    // decides icon and text.
                    var w = new GenericErrorPopup(wvm, desc);
                    // Dismissing the result popup only closes the message box; the user stays on
                    // this page.
                    w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                    return w;
                });
            });
            // The flyout is hidden after the subscription is in place and before the popup is
            // returned.
            HideResetUserSettingsFlyout();
            // The returned popup is what mainWindow shows.
            return result;
        });
    }

    /// <summary>
    /// Cancel path of the confirmation flyout; no operation is started.
    /// </summary>
    private void ButtonExitResetUserSettingsClick(object sender, RoutedEventArgs e)
    {
        HideResetUserSettingsFlyout();
    }

    /// <summary>
    /// Closes the confirmation flyout attached to the reset-user-settings button.
    /// </summary>
    private void HideResetUserSettingsFlyout()
    {
        // The pattern match skips the Hide when no flyout is attached or the attached one is not a
        // ModernWpf Flyout.
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsResetUserSettingsButton) is Flyout f)
        {
            f.Hide();
        }
    }


    /// <summary>
    /// Same sequence as the reset-user-settings flow, using the reset-all view model and
    /// descriptions.
    /// </summary>
    private void ButtonContinueResetAllSettingsClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<ResetAllSettingsExecutingViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // The same timer popup type, given the reset-all loading description.
            var result = new ResetSettingsTimerExecutionPopup(viewModel, ResetAllSettingsLoadingModal);
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Cancelled gives Timeout, Success gives Success, and anything else gives Failure.
                var desc = result == ModalResult.Cancelled
                    ? ResetAllSettingsTimeout
                    : result == ModalResult.Success
                        ? ResetAllSettingsSuccess
                        : ResetAllSettingsFailure;

                var wvm = new SimpleExecutingMessageBoxViewModel();
                mainWindow.SwitchToMessageBox(() =>
                {
                    // Shown for both outcomes; dismissing it returns to this page.
                    var w = new GenericErrorPopup(wvm, desc);
                    w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                    return w;
                });
            });
            // Hides the reset-all flyout, not the reset-user one.
            HideResetAllSettingsFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the reset-all flyout without running anything.
    /// </summary>
    private void ButtonExitResetAllSettingsClick(object sender, RoutedEventArgs e)
    {
        HideResetAllSettingsFlyout();
    }

    /// <summary>
    /// Same lookup as the other hide helpers, keyed on the reset-all button.
    /// </summary>
    private void HideResetAllSettingsFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsResetAllSettingsButton) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// Key fob pairing flow. On Success it shows the pairing instructions, and dismissing them ends
    /// the device session.
    /// </summary>
    private void ButtonContinueSwitchToKeyFobsPairingModeClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<KeyFobsPairingModeViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // A plain GenericLoadingPopup, so the outcome is only Success or not; no timeout case
            // is separated.
            var result = new GenericLoadingPopup(viewModel, KeyFobsPairingModeLoadingModal);
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Every outcome except Success goes to the failure popup, and the user stays on
                // this page.
                if (result != ModalResult.Success)
                {
                    var wvm = new SimpleExecutingMessageBoxViewModel();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        var w = new GenericErrorPopup(wvm, KeyFobsPairingModeFailure);
                        w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                        return w;
                    });
                }
                else
                {
                    // On Success the pairing instructions replace the loading popup, through the
                    // same factory pattern.
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        // PairTagsPopup is built from the description alone, with no view model.
                        var w = new PairTagsPopup(KeyFobsPairingMode);
                        w.SubscribeInplaceForCanGoNext(c =>
                        {
                            // Dismissing the instructions detaches from the device first, then
                            // closes the message box, then switches to device detection. The
                            // detach call goes through AsSync.
                            mediator.DetachFromCurrentDeviceAsync().AsSync();
                            mainWindow.CloseMessageBox();
                            mainWindow.SwitchToDeviceDetection();
                        });
                        return w;
                    });
                }
            });
            // Hides the key fob flyout from inside the factory, as in the other flows.
            HiddeSwitchToKeyFobsPairingModeFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the key fob flyout only.
    /// </summary>
    private void ButtonExitSwitchToKeyFobsPairingModeClick(object sender, RoutedEventArgs e)
    {
        HiddeSwitchToKeyFobsPairingModeFlyout();
    }

    /// <summary>
    /// Looks up the flyout attached to the key fob pairing button and hides it when one is found.
    /// </summary>
    private void HiddeSwitchToKeyFobsPairingModeFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsSwitchToKeyFobsPairingButton) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// Phone pairing flow. Its loading popup returns a compound result, and the Radio field picks
    /// which instruction text is shown.
    /// </summary>
    private void ButtonContinueSwitchToPhonesPairingModeClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<PhonesPairingModeViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // This popup takes only the view model; no loading description is passed to it.
            var result = new AdvancedOptionsPhonePairingLoadingPopup(viewModel);
            // Here result carries Result and Radio fields, not a ModalResult.
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Both fields must be nonzero. For example, Result nonzero with Radio zero still
                // goes to the failure popup.
                if (result.Result != 0 && result.Radio != 0)
                {
                    // A MediatorService is resolved again from the provider for the detach below;
                    // the local hides the field of the same name.
                    var mediator = serviceProvider.GetRequiredService<MediatorService>();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        // Radio equal to On selects the classic text; any other nonzero Radio
                        // selects the HID text.
                        var w = new PairTagsPopup(result.Radio == RadioHidState.On
                            ? PhonesPairingClassicMode
                            : PhonesPairingHidMode);
                        // Dismissing the instructions detaches, closes the message box and goes to
                        // device detection, in the same order as the key fob flow.
                        w.SubscribeInplaceForCanGoNext(c =>
                        {
                            mediator.DetachFromCurrentDeviceAsync().AsSync();
                            mainWindow.CloseMessageBox();
                            mainWindow.SwitchToDeviceDetection();
                        });
                        return w;
                    });
                }
                else
                {
                    // Failure path: a plain dismissable popup, and the page stays as it is.
                    var wvm = new SimpleExecutingMessageBoxViewModel();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        var w = new GenericErrorPopup(wvm, PhonesPairingModeFailure);
                        w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                        return w;
                    });
                }
            });
            // Hides the phone pairing flyout as the loading popup is built.
            HiddeSwitchToPhonesPairingModeFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the phone pairing flyout without starting pairing.
    /// </summary>
    private void ButtonExitSwitchToPhonesPairingModeClick(object sender, RoutedEventArgs e)
    {
        HiddeSwitchToPhonesPairingModeFlyout();
    }

    /// <summary>
    /// Keyed on the phone pairing button.
    /// </summary>
    private void HiddeSwitchToPhonesPairingModeFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsSwitchToPhonePairingButton) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// Service mode flow. On Success the result popup gets its own view model, and dismissing it
    /// leaves for device detection without detaching.
    /// </summary>
    private void ButtonContinueSwitchToServiceModeClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<ServiceModeExecutingViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // Generic loading popup, so only Success is treated separately.
            var result = new GenericLoadingPopup(viewModel, ServiceModeLoadingModal);
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Only Success takes the service mode path; any other value shows the failure
                // popup.
                if (result == ModalResult.Success)
                {
                    // Resolved from the provider, unlike the plain view model used by the other
                    // result popups.
                    var wvm = serviceProvider.GetRequiredService<ServiceModeExecutingMessageBoxViewModel>();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        var w = new GenericErrorPopup(wvm, ServiceModeSuccess);
                        // Here SwitchToDeviceDetection comes before CloseMessageBox, and no detach
                        // call is made, unlike the pairing and DFU flows.
                        w.SubscribeInplaceForCanGoNext(_ =>
                        {
                            mainWindow.SwitchToDeviceDetection();
                            mainWindow.CloseMessageBox();
                        });
                        return w;
                    });
                }
                else
                {
                    // Failure path: dismissing it only closes the message box.
                    var wvm = new SimpleExecutingMessageBoxViewModel();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        var w = new GenericErrorPopup(wvm, ServiceModeFailure);
                        w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                        return w;
                    });
                }
            });
            // Hides the service mode flyout.
            HiddeSwitchToServiceModeFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the service mode flyout only.
    /// </summary>
    private void ButtonExitSwitchToServiceModeClick(object sender, RoutedEventArgs e)
    {
        HiddeSwitchToServiceModeFlyout();
    }

    /// <summary>
    /// Keyed on the service mode button.
    /// </summary>
    private void HiddeSwitchToServiceModeFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsSwitchToServiceModeButton) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// Ignore-button learning flow. The loading popup reads an ignore-mode status; only a Blocked
    /// status leads on to a timed learning popup, and other statuses end at once.
    /// </summary>
    private void ButtonContinueSwitchToLearningModeClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<IgnoreButtonLearningSwitchExecutingViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // LearningModeLoadingPopup returns a status object rather than a ModalResult.
            var result = new LearningModeLoadingPopup(viewModel, IgnoreButtonLearningLoadingModal);
            // Local helper shared by both branches; it shows a dismissable popup for the given
            // description. It is named showError but also shows the done message.
            void showError(GenericModalDesc desc)
            {
                var wvm = new SimpleExecutingMessageBoxViewModel();
                mainWindow.SwitchToMessageBox(() =>
                {
                    var w = new GenericErrorPopup(wvm, desc);
                    w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                    return w;
                });
            }

            // result is the status object, and it is reused as input to the next view model.
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Blocked is the only status that continues into the timed learning popup.
                if (result.Status is IgnoreModeStatus.Blocked)
                {
                    // Built directly with the mediator and the status result rather than resolved
                    // from the provider.
                    var lvm = new IgnoreButtonLearningPopupCancelableViewModel(mediator, result);
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        // TimerExecutionPopup reports an IgnoreButtonLearningResult instead of a
                        // ModalResult.
                        var w = new TimerExecutionPopup(lvm);
                        // Maps the timer result: Failure and NotSupported get their own
                        // descriptions, and every other value gets the done description.
                        w.SubscribeInplaceForCanGoNext(v =>
                        {
                            if (v == IgnoreButtonLearningResult.Failure)
                            {
                                showError(IgnoreButtonLearningFailure);
                            }
                            else if (v == IgnoreButtonLearningResult.NotSupported)
                            {
                                showError(IgnoreButtonLearningNotSupported);
                            }
                            else
                            {
                                showError(IgnoreButtonLearningExit);
                            }
                        });
                        return w;
                    });
                }
                else
                {
                    // Blocked was handled above, so this switch only sees the remaining statuses.
                    switch (result.Status)
                    {
                        // NotBlocked gets the same failure description as a failed timer result.
                        case IgnoreModeStatus.NotBlocked:
                            showError(IgnoreButtonLearningFailure);
                            break;
                        // NotSupported gets the same description as the timer's NotSupported
                        // result.
                        case IgnoreModeStatus.NotSupported:
                            showError(IgnoreButtonLearningNotSupported);
                            break;

                        // Any other status closes the message box with no result popup at all.
                        default:
                            mainWindow.CloseMessageBox();
                            break;
                    }
                }
            });
            // Hides the learning mode flyout.
            HideSwitchToLearningModeFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the learning mode flyout without reading the status.
    /// </summary>
    private void ButtonExitSwitchToLearningModeClick(object sender, RoutedEventArgs e)
    {
        HideSwitchToLearningModeFlyout();
    }

    /// <summary>
    /// Keyed on the learning mode button.
    /// </summary>
    private void HideSwitchToLearningModeFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsSwitchToLearningModeButton) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// Clears learned ignore buttons and shows one of two result popups.
    /// </summary>
    private void ButtonContinueClearLearnedButtonsClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<IgnoreButtonCleanViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // Generic loading popup with the clean wait description.
            var result = new GenericLoadingPopup(viewModel, IgnoreButtonsCleanModal);
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Success gets the success description; every other ModalResult gets the failure
                // description.
                var desc = result == ModalResult.Success
                    ? IgnoreButtonsCleanSuccess
                    : IgnoreButtonsCleanFailure;

                var wvm = new SimpleExecutingMessageBoxViewModel();
                mainWindow.SwitchToMessageBox(() =>
                {
                    // Dismissing it only closes the message box.
                    var w = new GenericErrorPopup(wvm, desc);
                    w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                    return w;
                });
            });
            // Hides the clear-learned-buttons flyout.
            HideExitClearLearnedButtonsFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the clear-learned-buttons flyout only.
    /// </summary>
    private void ButtonExitClearLearnedButtonsClick(object sender, RoutedEventArgs e)
    {
        HideExitClearLearnedButtonsFlyout();
    }

    /// <summary>
    /// Keyed on the clear-learned-buttons button.
    /// </summary>
    private void HideExitClearLearnedButtonsFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsClearLearnedButtonsButton) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// Panic button learning flow: a two-way result popup, and the user returns to this page.
    /// </summary>
    private void ButtonContinuePanicButtonLearningModeClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<PanicButtonLearningExecutingViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // Generic loading popup with the panic learning wait description.
            var result = new GenericLoadingPopup(viewModel, PanicButtonLearnModal);
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Local helper defined inside the callback. It shows the given description in a
                // dismissable popup, for success as well as failure.
                void showError(GenericModalDesc desc)
                {
                    var wvm = new SimpleExecutingMessageBoxViewModel();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        var w = new GenericErrorPopup(wvm, desc);
                        w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                        return w;
                    });
                }

                // Only ModalResult.Success shows the activated text; every other value shows the
                // error text.
                if (result == ModalResult.Success)
                {
                    showError(PanicButtonLearnSuccess);
                }
                else
                {
                    showError(PanicButtonLearnFailure);
                }
            });
            // Hides the panic learning flyout.
            HidePanicButtonLearningModeFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the panic learning flyout only.
    /// </summary>
    private void ButtonExitPanicButtonLearningModeClick(object sender, RoutedEventArgs e)
    {
        HidePanicButtonLearningModeFlyout();
    }

    /// <summary>
    /// Keyed on the panic button learning button.
    /// </summary>
    private void HidePanicButtonLearningModeFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsPanicButtonLearningModeButton) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// Panic button clean flow, with the same structure as panic button learning.
    /// </summary>
    private void ButtonContinuePanicButtonResetClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<PanicButtonCleanExecutingViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // Generic loading popup with the panic clean wait description.
            var result = new GenericLoadingPopup(viewModel, PanicButtonCleanModal);
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Same dismiss-only helper as in the panic learning flow.
                void showError(GenericModalDesc desc)
                {
                    var wvm = new SimpleExecutingMessageBoxViewModel();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        var w = new GenericErrorPopup(wvm, desc);
                        w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                        return w;
                    });
                }

                // Success gives the success text; anything else gives the single failure
                // description.
                if (result == ModalResult.Success)
                {
                    showError(PanicButtonCleanSuccess);
                }
                else
                {
                    showError(PanicButtonCleanFailure);
                }
            });
            // Hides the panic reset flyout.
            HidePanicButtonResetFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the panic reset flyout only.
    /// </summary>
    private void ButtonExitPanicButtonResetClick(object sender, RoutedEventArgs e)
    {
        HidePanicButtonResetFlyout();
    }

    /// <summary>
    /// Keyed on the panic button reset button.
    /// </summary>
    private void HidePanicButtonResetFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsPanicButtonResetButton) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// User warning button learning flow: a two-way result popup, dismissed back to this page.
    /// </summary>
    private void ButtonContinueUserWarningButtonStartClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<UserWarningButtonLearnExecutingViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // Generic loading popup with the user warning learning description.
            var result = new GenericLoadingPopup(viewModel, UserWarningButtonLearnModal);
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Same dismiss-only helper pattern.
                void showError(GenericModalDesc desc)
                {
                    var wvm = new SimpleExecutingMessageBoxViewModel();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        var w = new GenericErrorPopup(wvm, desc);
                        w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                        return w;
                    });
                }

                // Only Success shows the success text.
                if (result == ModalResult.Success)
                {
                    showError(UserWarningButtonLearnSuccess);
                }
                else
                {
                    showError(UserWarningButtonLearnFailure);
                }
            });
            // Hides the user warning start flyout.
            HideExitUserWarningButtonStartFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the user warning start flyout only.
    /// </summary>
    private void ButtonExitUserWarningButtonStartClick(object sender, RoutedEventArgs e)
    {
        HideExitUserWarningButtonStartFlyout();
    }

    /// <summary>
    /// Keyed on the user warning start button.
    /// </summary>
    private void HideExitUserWarningButtonStartFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsUserWarningButtonStart) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// User warning button clean flow, with the same structure as the learning flow.
    /// </summary>
    private void ButtonContinueUserWarningButtonCleanClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<UserWarningButtonCleanExecutingViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // Generic loading popup with the user warning clean description.
            var result = new GenericLoadingPopup(viewModel, UserWarningButtonCleanModal);
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Same dismiss-only helper pattern.
                void showError(GenericModalDesc desc)
                {
                    var wvm = new SimpleExecutingMessageBoxViewModel();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        var w = new GenericErrorPopup(wvm, desc);
                        w.SubscribeInplaceForCanGoNext(_ => { mainWindow.CloseMessageBox(); });
                        return w;
                    });
                }

                // Only Success shows the success text; everything else shows the failure text.
                if (result == ModalResult.Success)
                {
                    showError(UserWarningButtonCleanSuccess);
                }
                else
                {
                    showError(UserWarningButtonCleanFailure);
                }
            });
            // Hides the user warning clean flyout.
            HideExitUserWarningButtonCleanFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the user warning clean flyout only.
    /// </summary>
    private void ButtonExitUserWarningButtonCleanClick(object sender, RoutedEventArgs e)
    {
        HideExitUserWarningButtonCleanFlyout();
    }

    /// <summary>
    /// Keyed on the user warning clean button.
    /// </summary>
    private void HideExitUserWarningButtonCleanFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsUserWarningButtonClean) is Flyout f)
        {
            f.Hide();
        }
    }

    /// <summary>
    /// DFU mode switch flow. Whatever the outcome, dismissing the result popup ends the device
    /// session.
    /// </summary>
    private void ButtonContinueSwitchDFUStartClick(object sender, RoutedEventArgs e)
    {
        var viewModel = serviceProvider.GetRequiredService<DFUModeSwitchViewModel>();
        mainWindow.SwitchToMessageBox(() =>
        {
            // Generic loading popup with the DFU wait description.
            var result = new GenericLoadingPopup(viewModel, DFUModeSwitchModal);
            result.SubscribeInplaceForCanGoNext(result =>
            {
                // Unlike the other flows' helpers, this one's popup detaches instead of only
                // closing.
                void showError(GenericModalDesc desc)
                {
                    var wvm = new SimpleExecutingMessageBoxViewModel();
                    mainWindow.SwitchToMessageBox(() =>
                    {
                        var w = new GenericErrorPopup(wvm, desc);
                        // Runs for both the success and the failure description.
                        w.SubscribeInplaceForCanGoNext(_ =>
                        {
                            // Detach, then close the message box, then device detection, in the
                            // same order as the pairing flows.
                            mediator.DetachFromCurrentDeviceAsync().AsSync();
                            mainWindow.CloseMessageBox();
                            mainWindow.SwitchToDeviceDetection();
                        });
                        return w;
                    });
                }

                // Success picks the success text, and any other result picks the failure text;
                // both lead to the same exit.
                if (result == ModalResult.Success)
                {
                    showError(DFUModeSwitchSuccess);
                }
                else
                {
                    showError(DFUModeSwitchFailure);
                }
            });
            // Hides the DFU flyout.
            HideExitSwitchDFUStartFlyout();
            return result;
        });
    }

    /// <summary>
    /// Closes the DFU flyout without switching modes.
    /// </summary>
    private void ButtonExitSwitchDFUStartClick(object sender, RoutedEventArgs e)
    {
        HideExitSwitchDFUStartFlyout();
    }

    /// <summary>
    /// Keyed on the DFU start button.
    /// </summary>
    private void HideExitSwitchDFUStartFlyout()
    {
        if (FlyoutService.GetFlyout(PART_AdvancedOptionsSwitchDFUUpdateStart) is Flyout f)
        {
            f.Hide();
        }
    }
}
