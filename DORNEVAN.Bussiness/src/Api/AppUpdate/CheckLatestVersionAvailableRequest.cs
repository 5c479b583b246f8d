/*
 * A query with no parameters that asks for the newest published update. The private constructor
 * makes the shared Default instance the only one.
 */
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.AppUpdate;

public class CheckLatestVersionAvailableRequest : IQuery<Result<UpdateInfo>>
{
    public static CheckLatestVersionAvailableRequest Default { get; } = new();

    private CheckLatestVersionAvailableRequest()
    {
    }
}
