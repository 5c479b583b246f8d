/*
 * Carries an UpdateInfo. The constructor throws ArgumentNullException for null, so Info is never
 * null.
 */
using DORNEVAN.Bussiness.Domain.AppUpdate;

namespace DORNEVAN.Bussiness.Api.AppUpdate;

public class CheckLatestVersionAvailableResponse
{
    public UpdateInfo Info { get; }

    public CheckLatestVersionAvailableResponse(UpdateInfo info)
    {
        Info = info ?? throw new ArgumentNullException(nameof(info));
    }
}
