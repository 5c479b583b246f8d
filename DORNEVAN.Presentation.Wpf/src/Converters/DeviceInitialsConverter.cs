/*
 * Turns a device type identity into a short text label for display through WPF data binding.
 * Convert first checks for whole device families, then for specific device type values, in a fixed
 * order, and returns the label of the first branch that matches. Null input, values that are not a
 * DeviceTypeIdentity, and identities that match no branch all produce an empty string. ConvertBack
 * is not supported, so any binding that uses this converter has to be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

using DORNEVAN.Bussiness.Domain.DeviceInteraction;

using DEVICE_TYPE = Author.GlobalConf.DEVICE_TYPE;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class DeviceInitialsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // A value of any other type skips every branch and falls through to the empty string
            // at the end.
            if (value is DeviceTypeIdentity identity)
            {
                // The first matching branch wins. If a type belongs to one of these families and
                // is also checked on its own further down, it gets the family label, so moving a
                // family check below a type check can change the text shown.
                if (identity.IsAutostartFamilyDescriptor())
                {
                    return "AST";
                }
                else if (identity.IsIglaProFamilyDecriptor())
                {
                    return "PRO";
                }
                else if (identity.IsIglaSlaveFamilyDescriptor())
                {
                    // Inside the slave family, only the inertial trigger slave is labelled
                    // "Alarm". Every other member of that family is labelled "Slave".
                    if (identity.DeviceType == DEVICE_TYPE.BINARY_INERTIAL_TRIGGER_SLAVE)
                        return "Alarm";
                    else
                        return "Slave";
                }
                else if (identity.IsIglaXFamilyDescriptor())
                {
                    return "X";
                }
                else if(identity.IsKeylessBlockFamilyDescriptor())
                {
                    return "KLB";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.DEVICE_TYPE_IGLA)
                    || identity.IsDeviceType(DEVICE_TYPE.BINARY_IGLA))
                {
                    return "IGLA";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.DEVICE_TYPE_AS100)
                    || identity.IsDeviceType(DEVICE_TYPE.BINARY_AS100_BASE))
                {
                    return "100";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.BINARY_AS100_SLAVE_1)
                    || identity.IsDeviceType(DEVICE_TYPE.BINARY_AS100_SLAVE_2)
                    || identity.IsDeviceType(DEVICE_TYPE.BINARY_AS100_SLAVE_3)
                    || identity.IsDeviceType(DEVICE_TYPE.BINARY_AS100_SLAVE_4)
                    )
                {
                    return "SLVR";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.BINARY_AS100_SLAVE_TYPE_U))
                {
                    return "U";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.BINARY_AS100_SLAVE_TYPE_C_23___A)
                    || identity.IsDeviceType(DEVICE_TYPE.BINARY_AS100_SLAVE_TYPE_C_23___B))
                {
                    return "C";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.DEVICE_TYPE_PELVITIX))
                {
                    return "PELVITIX";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.DEVICE_TYPE_RPTR))
                {
                    return "RPTR";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.DEVICE_TYPE_FW_FOR_STM32F103))
                {
                    return "Zond";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.DEVICE_TYPE_FW_FOR_STM32F103_2020))
                {
                    return "TS";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.DEVICE_TYPE_GSM_MODULE))
                {
                    return "M";
                }
                else if (identity.IsDeviceType(DEVICE_TYPE.DEVICE_TYPE_GSM_BASE))
                {
                    return "BASE";
                }

            }


            // This is reached both for values that are not identities and for identities that
            // match none of the branches, so the bound text shows blank.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A binding that tries to write back through this converter raises this exception.
            throw new NotSupportedException();
        }
    }
}
