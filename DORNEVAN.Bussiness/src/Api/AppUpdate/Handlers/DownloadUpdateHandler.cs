/*
 * Streams an update file over HTTP into local storage and publishes progress notifications through
 * the mediator as bytes arrive. HandleAsync builds a relative address from the request's branding,
 * the configured origin and the file name. It waits only for the response headers, then copies the
 * body, one pooled buffer at a time, into the path IUpdateFileStorage gives for that file. Every
 * read gets its own 45-second limit linked to the caller's token. Failures inside the try,
 * cancellation included, come back as Result.Error instead of an exception, and the rented buffer
 * is released in finally.
 */
using System;
using System.Buffers;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Api.AppUpdate;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Bussiness.Logic.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

using Microsoft.Extensions.Options;

namespace DORNEVAN.Bussiness.Api.AppUpdate.Handlers;

sealed class DownloadUpdateHandler : IQueryHandler<DownloadUpdateRequest, Result>
{
    private readonly MediatorService mediator;
    private readonly IHttpClientFactory httpClientFactory;
    private readonly IUpdateFileStorage updateFileStorage;
    private readonly UpdateSettings? updateSettings;
    private readonly MemoryPool<byte> memoryPool;

    public DownloadUpdateHandler(
        MediatorService mediator, IHttpClientFactory httpClientFactory, IUpdateFileStorage updateFileStorage,
        IOptions<UpdateSettings> updateSettings)
    {
        this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        this.httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        this.updateFileStorage = updateFileStorage ?? throw new ArgumentNullException(nameof(updateFileStorage));

        this.updateSettings = updateSettings?.Value;
        this.memoryPool = MemoryPool<byte>.Shared;
    }

    public async ValueTask<Result> HandleAsync(DownloadUpdateRequest request, CancellationToken ct = default)
    {
        var apiAddress = (request.Info.Branding, this.updateSettings!.Origin).AsString();
        var fileAddress = $"repository/{apiAddress}/files/{request.Info.File}";

        var httpClient = httpClientFactory.CreateClient("author-alarm-nexus");
        long totalBytesRead = 0;
        bool isMoreToRead = true;
        IMemoryOwner<byte>? buffer = default;

        try
        {
            // Cancellation here, as anywhere else in the try, becomes an error result.
            ct.ThrowIfCancellationRequested();

            // Returns once the headers arrive, so the body is streamed rather than buffered whole.
            using var httpResponse = await httpClient.GetAsync(fileAddress, HttpCompletionOption.ResponseHeadersRead, ct)
                                                              .FreeContext();
            // This check comes before the target file is opened, so an HTTP error creates no file.
            httpResponse.EnsureSuccessStatusCode();

            // Null when there is no length header; the percent then stays 0.
            var totalBytes = httpResponse.Content.Headers.ContentLength;
            using var contentStream = await httpResponse.Content.ReadAsStreamAsync(ct)
                                                                .FreeContext();

            var binaryPath = this.updateFileStorage.GetFilePathFor(request.Info.File);
            // FileMode.Create truncates any earlier file of this name.
            using var fileStream = new FileStream(binaryPath, FileMode.Create, FileAccess.Write, FileShare.None);

            buffer = this.memoryPool.Rent(8192);
            do
            {
                ct.ThrowIfCancellationRequested();
                int bytesRead = 0;
                var memory = buffer.Memory;

                {
                    // Each read gets a 45-second limit that also follows the caller's token.
                    using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                    cts.CancelAfter(TimeSpan.FromSeconds(45));

                    bytesRead = await contentStream.ReadAsync(memory, cts.Token)
                                                          .FreeContext();
                }

                // At end of stream one last notification goes out with skipData set, then continue
                // reaches the while test, which is now false.
                if (bytesRead == 0)
                {
                    isMoreToRead = false;

                    await TriggerProgressChangedAsync(totalBytes, bytesRead, skipData: true).FreeContext();
                    continue;
                }

                var writeBuffer = memory.Slice(0, bytesRead);
                await fileStream.WriteAsync(writeBuffer, ct).FreeContext();
                totalBytesRead += bytesRead;

                await TriggerProgressChangedAsync(totalBytes, totalBytesRead, skipData: false).FreeContext();
            } while (isMoreToRead);

            return Result.Ok();
        } catch (Exception e)
        {
            return Result.Error(e);
        } finally
        {
            if (buffer != default)
            {
                buffer.Dispose();
            }
        }
    }

    /// <summary>
    /// The percent is rounded to two decimals, then Convert rounds it to the nearest integer: 1234
    /// of 4096 bytes gives 30.13, which is sent as 30.
    /// </summary>
    private ValueTask<Result> TriggerProgressChangedAsync(long? totalDownloadSize, long totalBytesRead, bool skipData)
    {
        var percent = 0f;
        if (totalDownloadSize.HasValue)
        {
            var divider = (float)totalDownloadSize.Value;
            percent = MathF.Round(totalBytesRead / divider * 100f, 2);
        }

        var convert = Convert.ToUInt32(percent);

        return this.mediator.PublishNotificationAsync(
            new DownloadProgressCommand(
                convert, totalDownloadSize ?? 0, totalBytesRead, skipData));
    }
}
