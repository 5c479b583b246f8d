/*
 * Hosts the device workbench page: a navigation menu of workspaces (flash, key calculation,
 * settings, advanced options) and a frame that shows the page for the selected workspace. Each
 * time the view appears, the flash item is selected. OnViewAppeared can then switch to another
 * workspace, when a DeviceWorkbenchWorkspace value arrives as extra data. Changing the selection
 * loads the matching page through the service provider, and disappearing clears the selection and
 * resets the frame. The disconnect command returns the main window to device detection, and the
 * shared WorkingDataSet pane status sets the menu display mode.
 */
using System;
using System.Linq;

using DORNEVAN.Common;
using DORNEVAN.Presentation.Wpf.Common;
using DORNEVAN.Presentation.Wpf.ViewModels;
using DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench;
using DORNEVAN.Reactive.Ui.Wpf;

using ModernWpf.Controls;

using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.Views
{
    /// <summary>
    /// Interaction logic for DeviceWorkbenchView.xaml
    /// </summary>
    public partial class DeviceWorkbenchView : ReactivePageView<ViewModels.DeviceWorkbench.DeviceWorkbenchViewModel>
    {
        /// <summary>
        /// These must equal the Tag strings of the navigation menu items; they are compared with
        /// case-sensitive ==.
        /// </summary>
        private const string FlashWorkspaceTag = "Flash";
        private const string KeyCalculationWorkspaceTag = "Calculate";
        private const string SettingsWorkspaceTag = "Settings";
        private const string AdvancedOptionsWorkspaceTag = "AdvancedOptions";

        private readonly IServiceProvider serviceProvider;

        public DeviceWorkbenchView(IServiceProvider serviceProvider, ViewModels.DeviceWorkbench.DeviceWorkbenchViewModel viewModel)
            : base(viewModel)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            // GetService yields null if IMainWindow is not registered; the value is used only when
            // the disconnect command fires.
            var mainView = serviceProvider.GetService<IMainWindow>();
            var dataSet = serviceProvider.GetRequiredService<WorkingDataSet>();

            // Has to run before the subscriptions, whose callbacks use PART_Navigation, which the
            // XAML creates.
            InitializeComponent();

            this.ViewModel.NavigateServiceSiteCommand.Subscribe(ProcessStartHelper.OpenBrowser).DisposeWithin(this.RegisterShortLifeSubscription);

            this.ViewModel.WhenViewAppeared.Subscribe(_ =>
            {
                // Every appearance starts on the flash workspace; assigning the item lets
                // NavigationViewSelectionChanged load FlashView into the frame.
                PART_Navigation.SelectedItem = SelectValidFor(IsFlashingWorkbench);
            })
           .DisposeWithin(this.RegisterLongLifeSubscription);

            this.ViewModel.WhenViewDisappeared.Subscribe(_ =>
            {
                // Clearing the selection means the next appearance assigns a new value even when
                // it is the same flash item; the handler ignores the null.
                PART_Navigation.SelectedItem = null;
            })
           .DisposeWithin(this.RegisterLongLifeSubscription);

            this.ViewModel.DisconnectCommand.Subscribe(_ =>
            {
                // Disconnecting sends the main window back to the device detection page, passing
                // null as its argument.
                mainView.SwitchToDeviceDetection(null);
            })
            .DisposeWithin(this.RegisterLongLifeSubscription);

            dataSet.NavigatePaneStatus
                .Subscribe(e =>
                {
                    // Only the display mode follows the shared pane status; the overflow label
                    // mode is left as the XAML sets it.
                    PART_Navigation.PaneDisplayMode = e;
                })
                .DisposeWithin(this.RegisterLongLifeSubscription);
        }

        protected override void OnViewAppeared(object extraData)
        {
            base.OnViewAppeared(extraData);

            // Extra data that is not a DeviceWorkbenchWorkspace, including null, leaves the
            // selection to the WhenViewAppeared subscription, which picks the flash item.
            if (extraData is DeviceWorkbenchWorkspace extraDataType)
            {
                switch (extraDataType)
                {
                    case DeviceWorkbenchWorkspace.Flash:
                        PART_Navigation.SelectedItem = SelectValidFor(IsFlashingWorkbench);
                        break;

                    case DeviceWorkbenchWorkspace.Calculate:
                        PART_Navigation.SelectedItem = SelectValidFor(IsKeyCalculationWorkbench);
                        break;

                    case DeviceWorkbenchWorkspace.Settings:
                        PART_Navigation.SelectedItem = SelectValidFor(IsSettingsWorkbench);
                        break;

                    case DeviceWorkbenchWorkspace.AdvancedOptions:
                        PART_Navigation.SelectedItem = SelectValidFor(IsAdvancedOptionsWorkbench);
                        break;
                }
            }
        }

        protected override void OnViewDisappeared()
        {
            base.OnViewDisappeared();
            // Runs after the base handling so that no workspace page stays loaded in the frame
            // while the view is hidden.
            deviceWorkbenchFrame.NavigateDefault();
        }

        private void NavigationViewSelectionChanged(
            NavigationView sender,
            NavigationViewSelectionChangedEventArgs args)
        {
            if (args.SelectedItem is not NavigationViewItem item || item.Tag is not string selectedItem)
            {
                return;
            }

            // The first matching tag wins; since the four tags differ, at most one branch runs.
            if (IsFlashingWorkbench(selectedItem))
            {
                NavigateToFlashFirmware();
                return;
            }

            if (IsKeyCalculationWorkbench(selectedItem))
            {
                NavigateToKeyCalculation();
                return;
            }

            if (IsSettingsWorkbench(selectedItem))
            {
                NavigateToSettings();
                return;
            }

            if (IsAdvancedOptionsWorkbench(selectedItem))
            {
                NavigateToAdvancedOptions();
            }
        }

        private static bool IsFlashingWorkbench(string input) => input == FlashWorkspaceTag;

        private static bool IsKeyCalculationWorkbench(string input) => input == KeyCalculationWorkspaceTag;

        private static bool IsSettingsWorkbench(string input) => input == SettingsWorkspaceTag;

        private static bool IsAdvancedOptionsWorkbench(string input) => input == AdvancedOptionsWorkspaceTag;

        private void NavigateToFlashFirmware() => deviceWorkbenchFrame.Navigate(serviceProvider.GetService<FlashView>());

        private void NavigateToKeyCalculation() => deviceWorkbenchFrame.Navigate(serviceProvider.GetService<KeyCalculationView>());

        /// <summary>
        /// Loads the device SettingsView inside this view's own frame, unlike the detection view's
        /// settings entry, which replaces the whole page.
        /// </summary>
        private void NavigateToSettings() => deviceWorkbenchFrame.Navigate(serviceProvider.GetService<SettingsView>());

        /// <summary>
        /// GetService returns null when the page type is not registered, and that null is what gets
        /// passed to the frame.
        /// </summary>
        private void NavigateToAdvancedOptions() => deviceWorkbenchFrame.Navigate(serviceProvider.GetService<AdditionalOptionsView>());

        /// <summary>
        /// Returns the first menu item whose Tag passes the selector. First throws
        /// InvalidOperationException when nothing matches, and the cast throws InvalidCastException
        /// on a non-string Tag.
        /// </summary>
        private NavigationViewItem SelectValidFor(Func<string, bool> selector)
        {
            if (selector is null) throw new ArgumentNullException(nameof(selector));

            return PART_Navigation.MenuItems
                .OfType<NavigationViewItem>()
                .Where(v => selector((string)v.Tag) == true)
                .First();
        }
    }

}
