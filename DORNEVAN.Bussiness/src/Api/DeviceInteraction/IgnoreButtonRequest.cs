/*
 * Mediator query that asks for an ignore button action, carrying only the chosen IgnoreButtonMode.
 * Each alias in the enum shares the value of its target, so Get equals Status and Set equals
 * Clear, and a switch cannot tell them apart.
 */
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public enum IgnoreButtonMode
    {
        Status,
        Activation,
        Deactivation,
        Clear,
        // Names the app (DORNEVAN.Presentation.Wpf) uses
        Get = Status,
        Init = Activation,
        Cancell = Deactivation,
        Set = Clear,
    };
    public class IgnoreButtonRequest : IQuery<IgnoreButtonResponse>
    {
        public readonly IgnoreButtonMode Mode;
        public IgnoreButtonRequest(IgnoreButtonMode mode)
        {
            Mode = mode;
        }
    }
}
