/*
 * Severity levels for a notification indicator: information, warning, error.
 */
namespace DORNEVAN.Presentation.Wpf.Controls.NotificationStatus;

public enum NotificationIndicator
{
    Information,
    Warning,
    Error,
}
