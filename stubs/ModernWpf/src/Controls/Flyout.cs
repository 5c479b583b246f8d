// Stand-in for ModernWpf's Flyout and FlyoutService (outside code, not served here): the flyout is a
// Popup that the button it is attached to opens when clicked.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ModernWpf.Controls
{
    public class Flyout : Popup
    {
        public Flyout()
        {
            StaysOpen = false;
            Placement = PlacementMode.Bottom;
        }

        public void Hide() => IsOpen = false;
    }

    public static class FlyoutService
    {
        public static readonly DependencyProperty FlyoutProperty = DependencyProperty.RegisterAttached(
            "Flyout", typeof(Flyout), typeof(FlyoutService), new PropertyMetadata(null, OnFlyoutChanged));

        public static Flyout? GetFlyout(DependencyObject element) => (Flyout?)element.GetValue(FlyoutProperty);

        public static void SetFlyout(DependencyObject element, Flyout? value) => element.SetValue(FlyoutProperty, value);

        private static void OnFlyoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ButtonBase button)
                return;

            button.Click -= OpenFlyout;
            if (e.NewValue is Flyout flyout)
            {
                flyout.PlacementTarget = button;
                button.Click += OpenFlyout;
            }
        }

        private static void OpenFlyout(object sender, RoutedEventArgs e)
        {
            if (GetFlyout((DependencyObject)sender) is { } flyout)
                flyout.IsOpen = true;
        }
    }
}
