namespace DORNEVAN.Mediator.Hooks;

/// <summary>
/// Marks a method as the hook that receives <typeparamref name="TNotification"/>.
/// </summary>
/// <typeparam name="TNotification">The notification the method handles.</typeparam>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class InvokeAttribute<TNotification> : Attribute
    where TNotification : INotification
{
}
