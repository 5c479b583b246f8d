// Stand-in for ModernWpf's Flyout and FlyoutService (outside code, not served here): the flyout is a
// Popup that the button it is attached to opens when clicked.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace ModernWpf.Controls
{
    /// <summary>Its content is shown on a themed card below the button.</summary>
    [ContentProperty(nameof(Content))]
    public class Flyout : Popup
    {
        private readonly Border card = new() { Padding = new Thickness(12), BorderThickness = new Thickness(1) };

        public Flyout()
        {
            StaysOpen = false;
            Placement = PlacementMode.Bottom;
            card.SetResourceReference(Border.BackgroundProperty, ThemeManager.BackgroundBrushKey);
            card.SetResourceReference(Border.BorderBrushProperty, ThemeManager.AccentBrushKey);
            Child = card;
        }

        public UIElement? Content
        {
            get => card.Child;
            set => card.Child = value;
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
