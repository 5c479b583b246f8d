/*
 * Formats a numeric size as a readable byte-size string by calling the Windows shell function
 * StrFormatByteSizeW. The function writes its result into a 32-character buffer.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class FormatKbSizeConverter : IValueConverter
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern Int64 StrFormatByteSizeW(
            long qdw,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszBuf,
            int cchBuf);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any IConvertible number or numeric string is accepted. Null becomes 0, and a value
            // that cannot be converted throws.
            var size = System.Convert.ToInt64(value);

            var sb = new StringBuilder(32);
            
            // The buffer length is passed in characters, taken from Capacity. The function's
            // return value is ignored.
            StrFormatByteSizeW(size, sb, sb.Capacity);

            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
