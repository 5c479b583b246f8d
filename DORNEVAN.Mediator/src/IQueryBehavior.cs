using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Mediator;

/// <summary>
/// Represents a query behavior responsible for processing query requests and generating responses.
/// </summary>
/// <typeparam name="TQueryHandler">Specifies the type <see cref="IQueryHandler{TQuery, TResponse}"/>.</typeparam>
/// <typeparam name="TQuery">Specifies the type <see cref="IQuery{TResponse}"/>.</typeparam>
/// <typeparam name="TResponse">Specifies the response type.</typeparam>
public interface IQueryBehavior<TQueryHandler, TQuery, TResponse> where TQueryHandler : IQueryHandler<TQuery, TResponse>
                                                                    where TQuery : IQuery<TResponse>
{
    /// <summary>
    /// Asynchrously handles the specified <see cref="IQuery{TResponse}"/> and returns the response.
    /// </summary>   
    /// <param name="handlerProxy">The handler as proxy.</param>
    /// <param name="request">The request to process.</param>
    /// <param name="cancellationToken">. The cancellation token <see cref="CancellationToken"/> to monitor for cancellation requests.</param>
    /// <returns>Returns a <see cref="ValueTask{TResponse}"/> representing the asynchronous processing result.</returns>
    ValueTask<TResponse> HandleQueryAsync([NotNull] TQueryHandler handlerProxy, [NotNull] TQuery request, CancellationToken cancellationToken);
}
