/*
 * Turns a boolean into click-triggered BlurParams. True blurs from From to To, false runs the same
 * blur back from To to From, and null gives a default BlurParams. Duration, From and To are plain
 * settable properties copied into each result.
 */
using ModernWpf.Media.Animation.Transitions;
using System;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class BlurMainViewWhenTrueConverterWithParams : IValueConverter
    {
        public double Duration { get; set; }
        public double From { get; set; }
        public double To { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is null)
                return new BlurParams();

            // Non-null values must be a boxed bool, and anything else throws on unboxing.
            if ((bool)value)
            {
                return new BlurParams()
                {
                    Duration = Duration,
                    From = From,
                    To = To,
                    TransitionOn = TransitionOn.Click
                };
            }
            else
            {
                // The false branch swaps From and To so the same settings animate in reverse: From
                // 0 and To 10 become a blur from 10 to 0.
                return new BlurParams()
                {
                    Duration = Duration,
                    From = To,
                    To = From,
                    TransitionOn = TransitionOn.Click
                };
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotImplementedException();
        }
    }
}
