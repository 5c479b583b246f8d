/*
 * Picks the geometry for an information marker. An InformationIcon value is mapped to an
 * IconDataFactory geometry: Alarm gives the filled alert, Warning gives the outlined alert, and
 * Info gives the information outline. Null, values of any other type, and unnamed enum values all
 * fall back to the information outline, so the binding always receives a geometry.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using DORNEVAN.Presentation.Wpf.Controls;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

using GeometryIcon = System.Windows.Media.Geometry;

namespace DORNEVAN.Presentation.Wpf.Converters
{
    public class InformationIconToGeometryIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
            {
                return IconDataFactory.GetGeometry(IconKinds.InformationOutline);
            }
            else
            {
                if (value is InformationIcon infoIcon)
                {
                    // The discard arm catches enum values outside the three named ones, for
                    // example an integer cast to InformationIcon.
                    var infoGeometry = infoIcon switch
                    {
                        InformationIcon.Alarm => IconDataFactory.GetGeometry(IconKinds.Alert),
                        InformationIcon.Info => IconDataFactory.GetGeometry(IconKinds.InformationOutline),
                        InformationIcon.Warning => IconDataFactory.GetGeometry(IconKinds.AlertOutline),
                        _ => IconDataFactory.GetGeometry(IconKinds.InformationOutline),
                    };

                    return infoGeometry;
                }
                else
                {
                    return IconDataFactory.GetGeometry(IconKinds.InformationOutline);
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning UnsetValue tells WPF that no value was produced, so the source is never
            // written back.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
