/*
 * A query asking for the update described by Info to be installed. A null info is rejected when
 * the request is built.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Bussiness.Domain.AppUpdate;

namespace DORNEVAN.Bussiness.Api.AppUpdate;

public sealed class InstallUpdateRequest : IQuery<Result>
{
    public UpdateInfo Info { get; }

    public InstallUpdateRequest(UpdateInfo info)
    {
        Info = info ?? throw new ArgumentNullException(nameof(info));
    }
}
