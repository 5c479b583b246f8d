/*
 * Hosts the device detection page: a navigation menu with one item per connection type (BLE, USB,
 * CAN) and a frame that shows the detector page for the selected item. When the view appears, the
 * view model's current device type picks the menu item, and the selection-changed handler loads
 * the matching detector page into the frame. When it disappears, the selection is cleared and the
 * frame is reset to its default. Device manager status changes from the shared WorkingDataSet
 * become popup notifications, and its pane status controls the menu layout. Choosing the settings
 * entry hands the whole window over to the application settings page.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;

using Author.GlobalConf;

using DORNEVAN.Common;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.Common;
using DORNEVAN.Presentation.Wpf.ViewModels;
using DORNEVAN.Presentation.Wpf.Views.DeviceDetection;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.Wpf;
using DORNEVAN.Transport;

using ModernWpf.Controls;

using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.Views
{
    /// <summary>
    /// Interaction logic for DeviceDetectionView.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class DeviceDetectionView : ReactivePageView<ViewModels.DeviceDetection.DeviceDetectionViewModel>
    {
        /// <summary>
        /// These must equal the Tag strings of the navigation menu items; SelectValidFor and the
        /// selection handler compare against them with case-sensitive ==.
        /// </summary>
        private const string BleDetectionTag = "BLE";
        private const string UsbDetectionTag = "USB";
        private const string CanDetectionTag = "CAN";

        /// <summary>
        /// Kept so that detector pages, the main window, the settings page and the notification
        /// manager are resolved when needed rather than at construction.
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        public DeviceDetectionView(IServiceProvider serviceProvider, ViewModels.DeviceDetection.DeviceDetectionViewModel viewModel)
            : base(viewModel)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            // GetRequiredService throws if WorkingDataSet is not registered; only its two
            // observables are used, both subscribed below.
            var dataSet = serviceProvider.GetRequiredService<WorkingDataSet>();

            // Has to run before the subscriptions, whose callbacks use PART_Navigation, which the
            // XAML creates.
            InitializeComponent();

            // Each value the command produces is handed straight to
            // ProcessStartHelper.OpenBrowser.
            this.ViewModel.NavigateServiceSiteCommand
                .AsObservable()
                .Subscribe(ProcessStartHelper.OpenBrowser)
                .DisposeWithin(this.RegisterShortLifeSubscription);

            this.ViewModel.WhenViewAppeared
                .Subscribe(v =>
                {
                    // A device type other than these three leaves the selection unchanged, which
                    // after a disappearance means null and an empty frame.
                    switch (this.ViewModel.CurrentDeviceType.Value)
                    {
                        case PHY_IFACE_TYPE.IFACE_BLE:
                            // Assigning SelectedItem lets NavigationViewSelectionChanged navigate
                            // the frame; for example, IFACE_USB selects the item tagged "USB",
                            // which loads UsbDeviceDetectorView.
                            PART_Navigation.SelectedItem = SelectValidFor(IsBleDetector);
                            break;

                        case PHY_IFACE_TYPE.IFACE_USB:
                            PART_Navigation.SelectedItem = SelectValidFor(IsUsbDetector);
                            break;

                        case PHY_IFACE_TYPE.IFACE_CAN:
                            PART_Navigation.SelectedItem = SelectValidFor(IsCanDetector);
                            break;
                    }
                })
                .DisposeWithin(this.RegisterLongLifeSubscription);

            this.ViewModel.WhenViewDisappeared
                .Subscribe(v =>
                {
                    // Clearing the selection means the next appearance assigns a new value, even
                    // for the same device type. The handler ignores the null selection because
                    // null is not a NavigationViewItem.
                    PART_Navigation.SelectedItem = null;
                })
                .DisposeWithin(this.RegisterLongLifeSubscription);

            // Each status pushed by the device manager goes to ShowTroublesMessage, which may show
            // a notification.
            dataSet.SingleShotDeviceManagerStatus
                .Subscribe(ShowTroublesMessage)
                .DisposeWithin(this.RegisterLongLifeSubscription);

            dataSet.NavigatePaneStatus
                .Subscribe(e =>
                {
                    this.PART_Navigation.PaneDisplayMode = e;
                    // The top pane shows its overflow menu without a label; every other display
                    // mode uses the "More" label.
                    this.PART_Navigation.OverflowLabelMode = (e == NavigationViewPaneDisplayMode.Top) ? NavigationViewOverflowLabelMode.NoLabel : NavigationViewOverflowLabelMode.MoreLabel;
                })
                .DisposeWithin(this.RegisterLongLifeSubscription);
        }

        protected override void OnViewDisappeared()
        {
            base.OnViewDisappeared();
            // Runs after the base handling so that no detector page stays loaded in the frame
            // while the view is hidden.
            deviceDetectionFrame.NavigateDefault();
        }

        private void NavigationViewSelectionChanged(
            NavigationView sender,
            NavigationViewSelectionChangedEventArgs args)
        {
            // There is no return after this call, so the tag checks below still run; they end at
            // the early return when the selected item has no string Tag.
            if (args.IsSettingsSelected)
            {
                NavigateToSettings();
            }

            if (args.SelectedItem is not NavigationViewItem item || item.Tag is not string selectedItem)
            {
                return;
            }

            // The first matching tag wins; since the three tags differ, at most one branch runs.
            if (IsBleDetector(selectedItem))
            {
                NavigateToBleDeviceDetectorView();
                return;
            }

            if (IsUsbDetector(selectedItem))
            {
                NavigateToUsbDeviceDetectorView();
                return;
            }

            if (IsCanDetector(selectedItem))
            {
                NavigateToCanDeviceDetectorView();
            }
        }

        private void NavigationViewItemInvoked(
            NavigationView sender,
            NavigationViewItemInvokedEventArgs args)
        {
            // Handles clicks on the settings entry; the selection-changed path can also reach
            // NavigateToSettings when settings becomes the selected item.
            if (args.IsSettingsInvoked)
            {
                NavigateToSettings();
            }
        }

        /// <summary>
        /// An exact, case-sensitive match, so "ble" or "BLE " does not count as the BLE item.
        /// </summary>
        private static bool IsBleDetector(string input) => input == BleDetectionTag;

        private static bool IsUsbDetector(string input) => input == UsbDetectionTag;

        private static bool IsCanDetector(string input) => input == CanDetectionTag;

        /// <summary>
        /// GetService returns null when the page type is not registered, and that null is what gets
        /// passed to the frame.
        /// </summary>
        private void NavigateToBleDeviceDetectorView() => deviceDetectionFrame.Navigate(serviceProvider.GetService<BleDeviceDetectorView>());

        private void NavigateToUsbDeviceDetectorView() => deviceDetectionFrame.Navigate(serviceProvider.GetService<UsbDeviceDetectorView>());

        private void NavigateToCanDeviceDetectorView() => deviceDetectionFrame.Navigate(serviceProvider.GetService<CanDeviceDetectorView>());

        /// <summary>
        /// The application settings page replaces this page; its back button returns to detection.
        /// </summary>
        private void NavigateToSettings() => serviceProvider.GetRequiredService<IMainWindow>()
            .SwitchToView(() => serviceProvider.GetRequiredService<ApplicationSettingsHomeView>(), w => w.SwitchToDeviceDetection());

        /// <summary>
        /// Returns the first menu item whose Tag passes the selector. First throws
        /// InvalidOperationException when nothing matches, the cast throws InvalidCastException on
        /// a non-string Tag, and a null Tag reaches the selector as null and fails the check.
        /// </summary>
        private NavigationViewItem SelectValidFor(Func<string, bool> selector)
        {
            if (selector is null) throw new ArgumentNullException(nameof(selector));

            return PART_Navigation.MenuItems
                .OfType<NavigationViewItem>()
                .Where(v => selector((string)v.Tag) == true)
                .First();
        }

        /// <summary>
        /// Turns a device manager status into at most one notification: OK gives a success message,
        /// either lost-connection status gives a warning, and a missing dongle gives an error. Any
        /// other status leaves content null, so nothing is shown.
        /// </summary>
        private void ShowTroublesMessage(DeviceManagerStatus stat)
        {
            var noteManager = serviceProvider.GetRequiredService<INotificationManager>();
            NotificationContent content = null;
            // The culture is read on every call, so each notification uses the language that is
            // current when the status arrives.
            var currentCulture = DORNEVAN.I18N.CultureService.GetCurrentCulture();

            if (stat == DeviceManagerStatus.OK)
            {
                content = new NotificationContent
                {
                    Title = currentCulture.I18n(() => DORNEVAN.I18N.AppBase.DeviceDetection.DeviceDetectorBleRestoredTitle),
                    Message = currentCulture.I18n(() => DORNEVAN.I18N.AppBase.DeviceDetection.DeviceDetectorBleRestoredDescriptionTitle),
                    Type = NotificationType.Success,
                };
            }

            if ((stat == DeviceManagerStatus.BT_CONN_LOST_CONN) || (stat == DeviceManagerStatus.BT_CONN_LOST_DONGLE_BREAK))
            {
                content = new NotificationContent
                {
                    Title = currentCulture.I18n(() => DORNEVAN.I18N.AppBase.DeviceDetection.DeviceDetectorBleConnectionLostTitle),
                    Message = currentCulture.I18n(() => DORNEVAN.I18N.AppBase.DeviceDetection.DeviceDetectorBleConnectionLostDescriptionTitle),
                    Type = NotificationType.Warning,
                };
            }

            if (stat == DeviceManagerStatus.BT_DONGLE_NOT_FIND)
            {
                content = new NotificationContent
                {
                    Title = currentCulture.I18n(() => DORNEVAN.I18N.AppBase.DeviceDetection.DeviceDetectorBleNotFoundTitle),
                    Message = currentCulture.I18n(() => DORNEVAN.I18N.AppBase.DeviceDetection.DeviceDetectorBleNotFoundDescriptionTitle),
                    Type = NotificationType.Error,
                };
            }

            if (content is not null)
            {
                noteManager.ShowInNotificationArea(content);
            }
        }
    }

}
