/*
 * Builds a width-by-height rectangle clip offset by the border thickness, using width, height and
 * thickness from a multi-binding in that order. It returns null while any input is null or unset.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    class ClipOuterRectConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(o => (o == DependencyProperty.UnsetValue || o == null)))
            {
                return null;
            }

            var width = (double)values[0];
            var height = (double)values[1];
            var borderThickness = (double)values[2];
            // Width 100, height 50 and thickness 2 give the rect (2,2,100,50).
            return new RectangleGeometry(new Rect(borderThickness, borderThickness, width, height));
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
