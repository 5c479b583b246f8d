/*
 * Hashes the stored update file with SHA-1 and compares the hash to the checksum published in
 * UpdateInfo, ignoring case. Any exception, such as cancellation or a missing file, is caught and
 * returned as an error Result.
 */
using System.Security.Cryptography;
using DORNEVAN.Bussiness.Logic.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.AppUpdate.Handlers;

internal sealed class ChecksumUpdateFileHandler : IQueryHandler<ChecksumUpdateFileRequest, Result<ChecksumUpdateFileResponse>>
{
    private readonly IUpdateFileStorage updateFileStorage;

    public ChecksumUpdateFileHandler(IUpdateFileStorage updateFileStorage)
    {
        this.updateFileStorage = updateFileStorage ?? throw new ArgumentNullException(nameof(updateFileStorage));
    }

    public async ValueTask<Result<ChecksumUpdateFileResponse>> HandleAsync(ChecksumUpdateFileRequest request, CancellationToken ct = default)
    {
        try
        {
            ct.ThrowIfCancellationRequested();

            var filePath = updateFileStorage.GetFilePathFor(request.Info.File);
            await using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var sha1 = SHA1.Create();
            // BitConverter produces dash-separated byte pairs. Removing the dashes leaves 40
            // uppercase hex characters for the 20-byte SHA-1 hash.
            var hashValue = BitConverter.ToString(await sha1.ComputeHashAsync(fileStream, ct).FreeContext()).Replace("-", "");
            var checksum = request.Info.Checksum;
            // Lowercasing both sides lets "ABCD" match "abcd".
            var isValid = hashValue.ToLower() == checksum.ToLower();

            // The computed hash is returned even when it does not match, so callers can report
            // both values.
            return new ChecksumUpdateFileResponse(hashValue, isValid);
        }
        catch (Exception ex)
        {
            return Result.Error<ChecksumUpdateFileResponse>(ex);
        }
    }
}
