/*
 * Picks one of three settable templates from the physical interface type it is given. It returns
 * null when the item is not a PHY_IFACE_TYPE, when the value is not CAN, USB or BLE, or when the
 * chosen template property was never set.
 */
using System.Windows;
using System.Windows.Controls;

using Author.GlobalConf;

namespace DORNEVAN.Presentation.Wpf.Views
{
    /// <summary>
    /// Data template selector by physical interface type.
    /// </summary>
    public class DeviceDetectionViewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CanViewTemplate { get; set; }

        public DataTemplate UsbViewTemplate { get; set; }

        public DataTemplate BleViewTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is not PHY_IFACE_TYPE repairType)
            {
                return null;
            }

            // For example, a boxed PHY_IFACE_TYPE.IFACE_USB returns UsbViewTemplate.
            return repairType switch
            {
                PHY_IFACE_TYPE.IFACE_CAN => CanViewTemplate,
                PHY_IFACE_TYPE.IFACE_USB => UsbViewTemplate,
                PHY_IFACE_TYPE.IFACE_BLE => BleViewTemplate,
                _ => null,
            };
        }
    }
}
