/*
 * Turns a pair of old and new RepresentationDynamicState values into BlurParams. A change from the
 * enum's zero value into Loading blurs forward from From to To. A change from Loading to NoAction
 * blurs back from To to From. Every other pair, and null, gives a default BlurParams, and the two
 * static helpers decide which transition the tuple is.
 */
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;
using ModernWpf;
using ModernWpf.Controls;
using ModernWpf.Media.Animation.Transitions;
using System;
using System.Windows.Data;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class BlurSettingsViewWhenTrueConverterWithParams : IValueConverter
    {
        public double Duration { get; set; }
        public double From { get; set; }
        public double To { get; set; }
        public object Convert(
            object value,
            Type targetType, 
            object parameter, 
            System.Globalization.CultureInfo culture)
        {
            if (value is null)
                return new BlurParams();

            // The value must be a boxed (old, new) tuple of this enum type, and any other type
            // throws here.
            var state = ((RepresentationDynamicState, RepresentationDynamicState))value;
            if (IsSwitchingToLoadingState(ref state))
            {
                return new BlurParams()
                {
                    Duration = Duration,
                    From = From,
                    To = To,
                    TransitionOn = TransitionOn.Click
                };
            }
            else if (IsEasingFromLoadingState(ref state))
            {
                return new BlurParams()
                {
                    Duration = Duration,
                    From = To,
                    To = From,
                    TransitionOn = TransitionOn.Click
                };
            }
            else
                return new BlurParams();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new NotImplementedException();
        }

        static bool IsEasingFromLoadingState(ref (RepresentationDynamicState oldValue, RepresentationDynamicState newValue) state)
        {
            return state.oldValue == RepresentationDynamicState.Loading &&
                state.newValue == RepresentationDynamicState.NoAction;
        }
        static bool IsSwitchingToLoadingState(ref (RepresentationDynamicState oldValue, RepresentationDynamicState newValue) state)
        {
            // The old value is compared with the enum's zero value, not with a named member.
            return state.oldValue == 0 &&
                state.newValue == RepresentationDynamicState.Loading;
        }
    }
}
