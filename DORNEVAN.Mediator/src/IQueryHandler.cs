using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Mediator;

/// <summary>
/// Defines a handler for processing a specific query asynchronously and returning a response.
/// <para>
/// Implementations of this interface encapsulate the logic required to execute a query,
/// typically interacting with data stores, services, or domain logic to produce the requested result.
/// </para>
/// </summary>
/// <typeparam name="TQuery">Specifies the query.</typeparam>
/// <typeparam name="TResponse">Specifies the response type.</typeparam>
public interface IQueryHandler<TQuery, TResponse> where TQuery : IQuery<TResponse>
{
    /// <summary>
    /// Asynchrounous handles the specified <see cref="IQuery{TResponse}"/> 
    /// </summary>
    /// <param name="request">Specifies the <see cref="DORNEVAN.Mediator.IQuery{TResponse}"/>.</param>
    /// <param name="ct">Specifies the <see cref="CancellationToken"/>.</param>
    /// <returns>The async <see cref="ValueTask{TResponse}"/> to await.</returns>
    ValueTask<TResponse> HandleAsync([NotNull] TQuery request, CancellationToken ct = default);
}
