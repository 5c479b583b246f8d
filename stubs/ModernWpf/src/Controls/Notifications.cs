// Stand-in for the notification part of the customised ModernWpf (outside code, not served here):
// NotificationArea, INotificationManager, NotificationManager, NotificationContent and
// NotificationType. A notification is a coloured card shown in the named area of an open window
// for a few seconds.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ModernWpf.Controls
{
    public enum NotificationType
    {
        Information,
        Success,
        Warning,
        Error
    }

    public class NotificationContent
    {
        public string? Title { get; set; }
        public string? Message { get; set; }
        public NotificationType Type { get; set; }
    }

    public interface INotificationManager
    {
        void Show(object content, string areaName = "");
    }

    /// <summary>Cards stacked in a corner, above the window's other content.</summary>
    public class NotificationArea : ItemsControl
    {
        public static readonly TimeSpan ExpirationTime = TimeSpan.FromSeconds(5);

        public NotificationArea()
        {
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Bottom;
            Margin = new Thickness(12);
            Panel.SetZIndex(this, 100);
        }

        public void Show(object content)
        {
            var card = content is NotificationContent n ? CreateCard(n) : content;
            Items.Add(card);

            var timer = new DispatcherTimer { Interval = ExpirationTime };
            timer.Tick += (_, _) =>
            {
                timer.Stop();
                Items.Remove(card);
            };
            timer.Start();
        }

        private static Border CreateCard(NotificationContent content)
        {
            var text = new StackPanel();
            text.Children.Add(new TextBlock { Text = content.Title, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            text.Children.Add(new TextBlock { Text = content.Message, TextWrapping = TextWrapping.Wrap });

            return new Border
            {
                Child = text,
                Width = 320,
                Margin = new Thickness(0, 4, 0, 0),
                Padding = new Thickness(12),
                CornerRadius = new CornerRadius(4),
                Background = content.Type switch
                {
                    NotificationType.Success => Brushes.LightGreen,
                    NotificationType.Warning => Brushes.Khaki,
                    NotificationType.Error => Brushes.LightCoral,
                    _ => Brushes.LightSteelBlue
                }
            };
        }
    }

    public class NotificationManager : INotificationManager
    {
        /// <summary>
        /// Shows the content in the first open window's area named areaName (or in its first area when
        /// no name is given); with no such area nothing is shown.
        /// </summary>
        public void Show(object content, string areaName = "")
        {
            var app = Application.Current;
            if (app == null)
                return;

            if (!app.Dispatcher.CheckAccess())
            {
                app.Dispatcher.BeginInvoke(() => Show(content, areaName));
                return;
            }

            foreach (Window window in app.Windows)
            {
                var area = string.IsNullOrEmpty(areaName)
                    ? FindArea(window)
                    : window.FindName(areaName) as NotificationArea;
                if (area != null)
                {
                    area.Show(content);
                    return;
                }
            }
        }

        private static NotificationArea? FindArea(DependencyObject parent)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if ((child as NotificationArea ?? FindArea(child)) is { } found)
                    return found;
            }
            return null;
        }
    }
}
