/*
 * Builds a clip geometry covering only the band around a width-by-height area, with width, height
 * and border thickness read from a multi-binding in that order. It returns null while any input is
 * null or unset.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    class ClipInnerRectConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(o => (o == DependencyProperty.UnsetValue || o == null)))
            {
                return null;
            }

            // Each input must be a boxed double, and any other type throws on the cast.
            var width = (double)values[0];
            var height = (double)values[1];
            var borderThickness = (double)values[2];
            var outer = new RectangleGeometry(new Rect(-borderThickness, -borderThickness,
                    width + borderThickness * 2, height + borderThickness * 2));
            var inner = new RectangleGeometry(new Rect(0, 0, width, height));
            // GeometryGroup's default EvenOdd fill rule leaves the overlap of the two rectangles
            // empty: 100 by 50 with thickness 2 gives (-2,-2,104,54) minus (0,0,100,50), a 2-unit
            // frame.
            var result = new GeometryGroup();
            result.Children.Add(outer);
            result.Children.Add(inner);
            return result;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
