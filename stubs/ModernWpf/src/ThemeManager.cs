// Stand-in for ModernWpf's ThemeManager, ApplicationTheme and Designer (outside code, not served
// here): only the members this program uses. The theme and accent go into the application's
// resources (keys below), which App.xaml's styles and WindowHelper.UseModernWindowStyle refer to.
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ModernWpf
{
    public enum ApplicationTheme
    {
        Light,
        Dark
    }

    public class ThemeManager
    {
        public const string AccentBrushKey = "SystemAccentBrush";
        public const string BackgroundBrushKey = "ApplicationBackgroundBrush";
        public const string ForegroundBrushKey = "ApplicationForegroundBrush";

        public static ThemeManager Current { get; } = new ThemeManager();

        private ApplicationTheme? applicationTheme;
        private Color? accentColor;

        /// <summary>Null means the light theme.</summary>
        public ApplicationTheme? ApplicationTheme
        {
            get => applicationTheme;
            set
            {
                applicationTheme = value;
                var dark = value == ModernWpf.ApplicationTheme.Dark;
                SetResource(BackgroundBrushKey, new SolidColorBrush(dark ? Color.FromRgb(0x20, 0x20, 0x20) : Colors.White));
                SetResource(ForegroundBrushKey, new SolidColorBrush(dark ? Colors.White : Colors.Black));
            }
        }

        /// <summary>Null means the default accent.</summary>
        public Color? AccentColor
        {
            get => accentColor;
            set
            {
                accentColor = value;
                SetResource(AccentBrushKey, new SolidColorBrush(value ?? Color.FromRgb(0x00, 0x78, 0xD7)));
            }
        }

        private static void SetResource(string key, object value)
        {
            if (Application.Current is { } app)
                app.Resources[key] = value;
        }
    }

    public static class Designer
    {
        public static bool IsRunningInDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());
    }
}
