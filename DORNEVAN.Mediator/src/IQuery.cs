namespace DORNEVAN.Mediator;

/// <summary>
/// Marker interface to represent a query answered with <typeparamref name="TResponse"/>
/// </summary>
/// <typeparam name="TResponse">Specifies the response type.</typeparam>
public interface IQuery<TResponse>
{
}
