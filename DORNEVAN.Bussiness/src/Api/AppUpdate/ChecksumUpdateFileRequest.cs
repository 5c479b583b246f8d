/*
 * A query asking whether the stored update file matches the checksum in the given UpdateInfo. A
 * null info is rejected when the request is built.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Bussiness.Domain.AppUpdate;

namespace DORNEVAN.Bussiness.Api.AppUpdate;

public sealed class ChecksumUpdateFileRequest : IQuery<Result<ChecksumUpdateFileResponse>>
{
    public UpdateInfo Info { get; }

    public ChecksumUpdateFileRequest(UpdateInfo info)
    {
        Info = info ?? throw new ArgumentNullException(nameof(info));
    }
}
