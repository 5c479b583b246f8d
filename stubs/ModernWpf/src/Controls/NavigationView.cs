// Stand-in for ModernWpf's NavigationView and its items, arguments and modes (outside code, not
// served here): a list of the menu items plus a "Settings" item beside the content; selecting an
// item raises SelectionChanged, clicking one raises ItemInvoked.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace ModernWpf.Controls
{
    public enum NavigationViewPaneDisplayMode
    {
        Auto,
        Left,
        Top,
        LeftCompact,
        LeftMinimal
    }

    public enum NavigationViewOverflowLabelMode
    {
        MoreLabel,
        NoLabel
    }

    public class NavigationViewItem : ListBoxItem
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(object), typeof(NavigationViewItem));

        public object? Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }

    public sealed class NavigationViewSelectionChangedEventArgs : EventArgs
    {
        internal NavigationViewSelectionChangedEventArgs(object? selectedItem, bool isSettingsSelected)
        {
            SelectedItem = selectedItem;
            IsSettingsSelected = isSettingsSelected;
        }

        public object? SelectedItem { get; }
        public bool IsSettingsSelected { get; }
    }

    public sealed class NavigationViewItemInvokedEventArgs : EventArgs
    {
        internal NavigationViewItemInvokedEventArgs(NavigationViewItem container, bool isSettingsInvoked)
        {
            InvokedItemContainer = container;
            InvokedItem = container.Content;
            IsSettingsInvoked = isSettingsInvoked;
        }

        public object? InvokedItem { get; }
        public NavigationViewItem InvokedItemContainer { get; }
        public bool IsSettingsInvoked { get; }
    }

    public class NavigationView : ContentControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(NavigationView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((NavigationView)d).OnSelectedItemChanged(e.NewValue)));

        public static readonly DependencyProperty PaneDisplayModeProperty = DependencyProperty.Register(
            nameof(PaneDisplayMode), typeof(NavigationViewPaneDisplayMode), typeof(NavigationView),
            new PropertyMetadata(NavigationViewPaneDisplayMode.Auto, (d, _) => ((NavigationView)d).PlaceMenu()));

        public static readonly DependencyProperty OverflowLabelModeProperty = DependencyProperty.Register(
            nameof(OverflowLabelMode), typeof(NavigationViewOverflowLabelMode), typeof(NavigationView));

        private readonly NavigationViewItem settingsItem = new() { Content = "Settings" };
        private ListBox? menu;

        public NavigationView()
        {
            // The plain look: the menu list docked beside (or above) the content.
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            var list = new FrameworkElementFactory(typeof(ListBox), "PART_Menu");
            list.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(SelectedItem))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            });
            panel.AppendChild(list);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(NavigationView)) { VisualTree = panel };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (menu != null)
                menu.PreviewMouseLeftButtonUp -= OnMenuClicked;

            menu = GetTemplateChild("PART_Menu") as ListBox;
            if (menu == null)
                return;

            menu.ItemsSource = new CompositeCollection
            {
                new CollectionContainer { Collection = MenuItems },
                settingsItem
            };
            menu.PreviewMouseLeftButtonUp += OnMenuClicked;
            PlaceMenu();
        }

        public event TypedEventHandler<NavigationView, NavigationViewSelectionChangedEventArgs>? SelectionChanged;
        public event TypedEventHandler<NavigationView, NavigationViewItemInvokedEventArgs>? ItemInvoked;

        public ObservableCollection<object> MenuItems { get; } = new();

        public object? SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public NavigationViewPaneDisplayMode PaneDisplayMode
        {
            get => (NavigationViewPaneDisplayMode)GetValue(PaneDisplayModeProperty);
            set => SetValue(PaneDisplayModeProperty, value);
        }

        public NavigationViewOverflowLabelMode OverflowLabelMode
        {
            get => (NavigationViewOverflowLabelMode)GetValue(OverflowLabelModeProperty);
            set => SetValue(OverflowLabelModeProperty, value);
        }

        private void OnSelectedItemChanged(object? item)
            => SelectionChanged?.Invoke(this, new NavigationViewSelectionChangedEventArgs(item, ReferenceEquals(item, settingsItem)));

        private void OnMenuClicked(object sender, MouseButtonEventArgs e)
        {
            if (ItemsControl.ContainerFromElement(menu!, (DependencyObject)e.OriginalSource) is NavigationViewItem item)
                ItemInvoked?.Invoke(this, new NavigationViewItemInvokedEventArgs(item, ReferenceEquals(item, settingsItem)));
        }

        private void PlaceMenu()
        {
            if (menu != null)
                DockPanel.SetDock(menu, PaneDisplayMode == NavigationViewPaneDisplayMode.Top ? Dock.Top : Dock.Left);
        }
    }
}
