/*
 * Hands the conversion between raw byte arrays and displayed values to an ISettingsHelperConverter
 * supplied as the ConverterParameter. Convert passes the byte array and the target type to it.
 * ConvertBack passes the edited value back to the same object.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class SettingsHelperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // A missing value or a missing parameter yields 0 instead of an error.
                return 0;
            }

            if (parameter == null)
            {
                return 0;
            }

            // A parameter of any other type throws InvalidCastException here.
            var converter = (ISettingsHelperConverter)parameter;
            if (value is byte[] input)
            {
                return converter.Convert(input, targetType);
            }
            else
            {
                // A non-null value that is not a byte array is rejected.
                throw new InvalidOperationException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return 0;
            }

            if (parameter == null)
            {
                // Unlike Convert, a missing parameter here is treated as an error.
                throw new ArgumentNullException(nameof(parameter));
            }

            return ((ISettingsHelperConverter)parameter).ConvertBack(value, targetType);
        }
    }
}
