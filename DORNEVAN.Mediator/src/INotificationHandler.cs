using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Mediator;


/// <summary>
/// Defines an asynchronous handler for a specific type of notification.
/// </summary>
/// <typeparam name="TNotification">The type of notification handled by this handler.</typeparam>
public interface INotificationHandler<TNotification>
    where TNotification : INotification
{
    /// <summary>
    /// Asynchronously handles the specified notification.
    /// </summary>
    /// <param name="notification">The notification to process.</param>
    /// <param name="ct">Specifies the cancellation token <see cref="CancellationToken"/>.</param>
    /// <returns>The async <see cref="ValueTask"/> to await.</returns>
    ValueTask HandleAsync([NotNull] TNotification notification, CancellationToken ct = default);
}
