/*
 * Shows notification content in the template part named "PART_NotificationWindowArea". A null
 * manager throws ArgumentNullException before Show is called.
 */
using System;

using ModernWpf;
using ModernWpf.Controls;

namespace DORNEVAN.Presentation.Wpf
{
    internal static class Extensions
    {
        public static void ShowInNotificationArea(this INotificationManager self, NotificationContent content)
        {
            if (self is null)
            {
                throw new ArgumentNullException(nameof(self));
            }
            self.Show(content, "PART_NotificationWindowArea");
        }
    }
}
