/*
 * A query with no parameters that asks for leftover update files to be removed. Default is one
 * shared instance.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.AppUpdate;

public sealed class CleanupUpdateRequest : IQuery<Result>
{
    public static CleanupUpdateRequest Default { get; } = new();
    public CleanupUpdateRequest()
    {
        
    }
}
