// Stand-in for ModernWpf's WindowHelper and TitleBar (outside code, not served here), with the
// customised WindowHelper.SetMessageBoxContents: a page shown as a modal box over the window's
// content, in a frame of its own (so the page is navigated to and from).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ModernWpf.Controls.Primitives
{
    public static class WindowHelper
    {
        public static readonly DependencyProperty UseModernWindowStyleProperty = DependencyProperty.RegisterAttached(
            "UseModernWindowStyle", typeof(bool), typeof(WindowHelper), new PropertyMetadata(false, OnUseModernWindowStyleChanged));

        private static readonly DependencyProperty MessageBoxHostProperty = DependencyProperty.RegisterAttached(
            "MessageBoxHost", typeof(Border), typeof(WindowHelper));

        public static bool GetUseModernWindowStyle(Window window) => (bool)window.GetValue(UseModernWindowStyleProperty);

        public static void SetUseModernWindowStyle(Window window, bool value) => window.SetValue(UseModernWindowStyleProperty, value);

        /// <summary>
        /// Shows content over the window (its content must be a panel), replacing the box shown
        /// before; null closes the box.
        /// </summary>
        public static void SetMessageBoxContents(Window window, object? content)
        {
            if (window.GetValue(MessageBoxHostProperty) is Border host)
            {
                ((Frame)host.Child).NavigateDefault();
                ((Panel)window.Content).Children.Remove(host);
                window.ClearValue(MessageBoxHostProperty);
            }

            if (content == null)
                return;

            var frame = new Frame
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Background = (Brush?)window.TryFindResource(ThemeManager.BackgroundBrushKey) ?? Brushes.White
            };
            host = new Border { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)), Child = frame };
            Panel.SetZIndex(host, 99);
            ((Panel)window.Content).Children.Add(host);
            window.SetValue(MessageBoxHostProperty, host);
            frame.Navigate(content);
        }

        private static void OnUseModernWindowStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Window window)
                return;

            if ((bool)e.NewValue)
            {
                window.SetResourceReference(Control.BackgroundProperty, ThemeManager.BackgroundBrushKey);
                window.SetResourceReference(Control.ForegroundProperty, ThemeManager.ForegroundBrushKey);
            }
            else
            {
                window.ClearValue(Control.BackgroundProperty);
                window.ClearValue(Control.ForegroundProperty);
            }
        }
    }

    public static class TitleBar
    {
        /// <summary>Kept on the window only: a plain WPF window keeps its standard title bar.</summary>
        public static readonly DependencyProperty ExtendViewIntoTitleBarProperty = DependencyProperty.RegisterAttached(
            "ExtendViewIntoTitleBar", typeof(bool), typeof(TitleBar));

        public static bool GetExtendViewIntoTitleBar(Window window) => (bool)window.GetValue(ExtendViewIntoTitleBarProperty);

        public static void SetExtendViewIntoTitleBar(Window window, bool value) => window.SetValue(ExtendViewIntoTitleBarProperty, value);
    }
}
