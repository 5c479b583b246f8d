/*
 * Splits a TimeSpan into its minutes part or its seconds part, chosen by a "minutes" or "seconds"
 * parameter, and rebuilds the TimeSpan when one part is edited. The Minutes and Seconds properties
 * keep the last value seen for each part. ConvertBack combines the edited part with the stored
 * other part, so both fields must bind through the same instance to share that state.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    internal class TimeSpanConverter : IValueConverter
    {
        public int Minutes { get; set; }
        public int Seconds { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "0";
            }

            // The parameter must be a non-null string, because it is lowercased before comparison.
            string unit = (string)parameter;

            var timeSpan = (TimeSpan)value;

            switch (unit.ToLower())
			{
                // These are the component values, not totals. For example, 1h 05m 30s shows "5"
                // for minutes, and the hours are lost.
                case "minutes": Minutes = timeSpan.Minutes; return Minutes.ToString();
                case "seconds": Seconds = timeSpan.Seconds; return Seconds.ToString();
                default: return "0";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return TimeSpan.FromSeconds(0);
            }

            string unit = (string)parameter;
            string v = (string)value;

            int val = 0;

            if (!string.IsNullOrWhiteSpace(v))
            {
                // Text that is not a number throws FormatException. Blank text counts as 0.
                val = Int32.Parse((string)value);
            }

            switch (unit.ToLower())
			{
                case "minutes": Minutes = val; break;
                case "seconds": Seconds = val; break;
			}
            
            // The hours are always zero, and overflowing seconds are carried over. For example,
            // Minutes 5 with 90 entered for seconds gives 6:30.
            TimeSpan timeSpan = new(0, Minutes, Seconds);

            return timeSpan;
        }
    }

}
