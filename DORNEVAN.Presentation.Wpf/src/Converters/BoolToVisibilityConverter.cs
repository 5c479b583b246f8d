/*
 * Converts a boolean to Visibility. True gives Visible, and false gives Collapsed or Hidden as
 * chosen by FalseToVisibility, with InvertedLogic flipping the input first. The parameterless
 * constructor sets Collapsed without inversion.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
        {
            this.FalseToVisibility = Converters.FalseToVisibility.Collapsed;
            this.InvertedLogic = false;
        }
        public BoolToVisibilityConverter(FalseToVisibility falseToVisibility, bool invertedLogic)
        {
            this.FalseToVisibility = falseToVisibility;
            this.InvertedLogic = invertedLogic;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool values go through a dynamic cast and throw at runtime if they cannot become
            // a bool.
            if (value is not bool flag) flag = (bool)(dynamic)value;
            // With InvertedLogic true and a true value, flag becomes false, so the result is
            // Collapsed or Hidden.
            if (this.InvertedLogic) flag = !flag;
            if (flag)
                return Visibility.Visible;
            // Any FalseToVisibility other than Collapsed yields Hidden.
            return this.FalseToVisibility == Converters.FalseToVisibility.Collapsed ? Visibility.Collapsed : Visibility.Hidden;
        }
        /// <summary>
        /// Visible maps to true, and both Hidden and Collapsed map to false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (Visibility)value == Visibility.Visible;

        public FalseToVisibility FalseToVisibility { get; set; }

        public bool InvertedLogic { get; set; }
    }
}
