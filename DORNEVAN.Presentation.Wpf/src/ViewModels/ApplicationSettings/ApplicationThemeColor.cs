/*
 * Parses a color string such as "#FF0078D7" or a named color into a Color and a matching
 * SolidColorBrush.
 */
using System.Windows.Media;

namespace DORNEVAN.Presentation.Wpf.ViewModels.ApplicationSettings;

public class ApplicationThemeColor
{
    public Color Color { get; }
    
    public SolidColorBrush Brush { get; }

    public ApplicationThemeColor(string colorPalette)
    {
        Color = (Color)ColorConverter.ConvertFromString(colorPalette);
        Brush = new SolidColorBrush(Color);
    }
}
