/*
 * A query asking for the update described by Info to be downloaded. It yields a plain Result, and
 * a null info is rejected.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Bussiness.Domain.AppUpdate;

namespace DORNEVAN.Bussiness.Api.AppUpdate;

public sealed class DownloadUpdateRequest : IQuery<Result>
{
    public UpdateInfo Info { get; }

    public DownloadUpdateRequest(UpdateInfo info)
    {
        Info = info ?? throw new ArgumentNullException(nameof(info));
    }
}
