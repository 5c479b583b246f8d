/*
 * Compares a byte array's first byte with one of three fixed one-byte arrays, picked by the string
 * ConverterParameter. When the target becomes true, it writes the matching array back. The same
 * parameter strings work in both directions, because Convert compares against constants spelled
 * like the PARAM_TRIGGER_TYPE names that ConvertBack parses.
 */
using Author.GlobalConf;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class ByteArrayTriggerConverter : IValueConverter
    {
        private const string ParamTriggerNA = "PARAM_TRIGGER_NA";
        private const string ParamTriggerOn = "PARAM_TRIGGER_ON";
        private const string ParamTriggerOff = "PARAM_TRIGGER_OFF";

        private static readonly byte[] DefaultValue = { 0x00 };
        private static readonly byte[] OnValueArray = { 0x01 };
        private static readonly byte[] OffValueArray = { 0x02 };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source is shown as not matching.
            if (value == null) return false;
            var inputArray = (byte[])value;
            byte[] checkedAgainst;
            var paraStr = (string)parameter;
            if (paraStr == ParamTriggerNA)
            {
                checkedAgainst = DefaultValue;
            }
            else if (paraStr == ParamTriggerOn)
            {
                checkedAgainst = OnValueArray;
            }
            else if (paraStr == ParamTriggerOff)
            {
                checkedAgainst = OffValueArray;
            }
            else throw new ArgumentNullException();

            // Only index 0 is compared, so an empty array throws: {0x01, 0x05} with
            // PARAM_TRIGGER_ON gives true.
            return inputArray[0] == checkedAgainst[0];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DefaultValue;
            }
            if (!(bool)value)
            {
                // Binding.DoNothing leaves the source unchanged when the target turns false, so
                // only a true target writes a pattern.
                return Binding.DoNothing;
            }

            // Enum.Parse throws on a name that is not a PARAM_TRIGGER_TYPE member. The arrays
            // returned below are shared static instances, so callers must not modify them.
            var convParam = (PARAM_TRIGGER_TYPE)Enum.Parse(typeof(PARAM_TRIGGER_TYPE), (string)parameter);
            switch (convParam)
            {
                case PARAM_TRIGGER_TYPE.PARAM_TRIGGER_NA:
                {
                    return DefaultValue;
                }
                case PARAM_TRIGGER_TYPE.PARAM_TRIGGER_ON:
                {
                    return OnValueArray;
                }
                case PARAM_TRIGGER_TYPE.PARAM_TRIGGER_OFF:
                {
                    return OffValueArray;
                }
                default:
                {
                    return DefaultValue;
                }
            }
        }
    }
}
