/*
 * Maps a boolean binding value to one of two brushes, WhenTrue or WhenFalse, which are set through
 * properties or the two-argument constructor, and maps a brush back to a boolean.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class BinaryOperatorForBrushValueConverter : IValueConverter
    {
        public Brush WhenTrue
        {
            get;
            set;
        }

        public Brush WhenFalse
        {
            get;
            set;
        }

        public BinaryOperatorForBrushValueConverter()
        {
        }
        public BinaryOperatorForBrushValueConverter(Brush whenTrue, Brush whenFalse)
        {
            this.WhenTrue = whenTrue;
            this.WhenFalse = whenFalse;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool values go through a dynamic cast, so any type convertible to bool is
            // accepted and any other type throws at runtime.
            if (value is not bool flag) flag = (bool)(dynamic)value;
            if (!flag) return WhenFalse;
            return WhenTrue;
        }
        /// <summary>
        /// Brush equality is by reference, so only the WhenTrue instance itself gives true, and an
        /// identical-looking brush gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (Brush)value == WhenTrue;
    }
}
