/*
 * Chooses a cellular-bars icon from a signed byte signal strength. The value is scaled linearly
 * between Min and Max into a percentage, and that percentage is split into four bands. Null shows
 * full bars. A value that is not an sbyte shows no signal.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using DORNEVAN.Presentation.Wpf.Controls;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class RFSignalStrengthToIconConverter : IValueConverter
    {
        /// <summary>
        /// Min and Max set the ends of the scale: -93 maps to 0 percent and 0 maps to 100 percent.
        /// </summary>
        private const sbyte Max = 0;
        private const sbyte Min = -93;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
            {
                return IconDataFactory.GetGeometry(IconKinds.SignalCellular3);
            }

            // Only a boxed sbyte matches. An int or a short coming from a binding gets the
            // no-signal icon instead.
            if (value is sbyte rssi)
            {
                var prcnt = RssiToPersents(rssi);

                // The bands are: 50 or more gives three bars, 30–49 gives two, 10–29 gives one,
                // and below 10 gives none. For example, -50 gives 43/93×100 = 46.2, truncated to
                // 46, which shows two bars.
                if(prcnt >= 50)
                {
                    return IconDataFactory.GetGeometry(IconKinds.SignalCellular3);

                }
                else if(prcnt >= 30)
                {
                    return IconDataFactory.GetGeometry(IconKinds.SignalCellular2);
                }
                else if(prcnt >= 10)
                {
                    return IconDataFactory.GetGeometry(IconKinds.SignalCellular1);
                }
                else
                {
                    return IconDataFactory.GetGeometry(IconKinds.SignalCellularNone);
                }


            }

            return IconDataFactory.GetGeometry(IconKinds.SignalCellularNone);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The result is not clamped. For example, -100 gives -7.5, truncated to -7, and 127 gives
        /// 236. Both still land in the bottom or top band.
        /// </summary>
        private static int RssiToPersents(sbyte rssi)
        {
            return (int)(((double)(rssi - Min) / (Max - Min)) * 100);
        }
    }
}
