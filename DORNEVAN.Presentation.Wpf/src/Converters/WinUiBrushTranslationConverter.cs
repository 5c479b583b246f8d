/*
 * Works out where one element sits relative to another and returns that offset as a
 * TranslateTransform. The first bound value is the source element and the second is the element
 * whose coordinate space is used.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class WinUiBrushTranslationConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any binding is still unresolved, a Point is returned instead of a transform.
            if (values.Any(o => o == DependencyProperty.UnsetValue || o == null))
            {
                return new Point(0, 0);
            }

            // Only the first two values are read. Any extra values are ignored.
            var from = values[0] as UIElement;
            var to = values[1] as UIElement;

            // TranslatePoint maps the origin of the first element into the second element's
            // coordinates, so the transform moves by exactly that offset.
            var point = from.TranslatePoint(new Point(0, 0), to);

            return new TranslateTransform(point.X, point.Y);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
