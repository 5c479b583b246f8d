/*
 * Holds the user's theme, accent color and culture as bound from settings. The accent color is
 * stored as a string. GetAccentColor parses it with ColorConverter, and SetAccentColor writes
 * Color's string form, which that converter accepts back.
 */
using System.Windows.Media;

using ModernWpf;

namespace DORNEVAN.Presentation.Common.Settings
{
    public class VisualAppearanceSettings
    {
        private static readonly Color DefaultColor = (Color)ColorConverter.ConvertFromString("#FFF25900");

        public string AccentColor
        {
            get;
            set;
        }

        public ApplicationTheme? Theme
        {
            get;
            set;
        }

        public string Culture
        {
            get;
            set;
        }

        public Color? GetAccentColor()
        {
            // A null, empty or whitespace setting gives the built-in default color.
            if (string.IsNullOrWhiteSpace(this.AccentColor))
            {
                return VisualAppearanceSettings.DefaultColor;
            }

            return (Color)ColorConverter.ConvertFromString(this.AccentColor);
        }

        public void SetAccentColor(Color? c)
        {
            if (c.HasValue == false)
            {
                // A null color clears the setting, so the next GetAccentColor returns the default.
                this.AccentColor = null;
                return;
            }
            this.AccentColor = c.ToString();
        }
    }
}
