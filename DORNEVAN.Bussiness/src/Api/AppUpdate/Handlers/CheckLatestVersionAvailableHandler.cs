/*
 * Fetches update metadata as JSON over HTTP and turns it into an UpdateInfo. Failures come back as
 * error Results instead of exceptions. The steps run in order: send the request, check the status,
 * read the JSON, then map it. The method stops at the first step that fails.
 */
using System.Net.Http.Json;
using DORNEVAN.Bussiness.Api.AppUpdate;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Bussiness.Logic.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.AppUpdate.Handlers;

internal sealed class CheckLatestVersionAvailableHandler : IQueryHandler<CheckLatestVersionAvailableRequest, Result<UpdateInfo>> 
{
    private readonly IHttpClientFactory httpClientFactory;
    private readonly AppRepositoryService appRepositoryService;

    public CheckLatestVersionAvailableHandler(IHttpClientFactory httpClientFactory,
        AppRepositoryService appRepositoryService)
    {
        this.httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        this.appRepositoryService = appRepositoryService ?? throw new ArgumentNullException(nameof(appRepositoryService));
    }

    public async ValueTask<Result<UpdateInfo>> HandleAsync(CheckLatestVersionAvailableRequest request, CancellationToken cancellationToken)
    {
        // A token that is already cancelled stops the method before any HTTP work. The exception
        // converts into the error result.
        if (cancellationToken.IsCancellationRequested)
        {
            return new OperationCanceledException(cancellationToken);
        }

        var repositoryString = appRepositoryService.RepositoryStringified();
        // For a repository string "x/y", the path becomes repository/x/y/metadata.json.
        var requestString = $"repository/{repositoryString}/metadata.json";
        
        var httpClient = httpClientFactory.CreateClient("author-alarm-nexus");
        
        using var linkedToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // The linked source cancels after five seconds or when the caller cancels, whichever comes
        // first. It bounds only the GET below, because the body read uses the caller's token.
        linkedToken.CancelAfter(TimeSpan.FromSeconds(5));

        // A failed or timed-out request returns its exception as the error, before any status
        // check.
        var httpResult =
            await Task.Run(() => httpClient.GetAsync(requestString, linkedToken.Token)).ToResult(true).FreeContext();

        if (!httpResult)
        {
            return httpResult.Exception!;
        }

        // The response is disposed at method exit, after its body has been read.
        using var httpResponse = httpResult.Value;

        // A non-success status such as 404 makes EnsureSuccessStatusCode throw. Result.Try turns
        // that into the returned error.
        var httpResultRes = Result.Try(httpResponse.EnsureSuccessStatusCode);
        
        if (!httpResultRes)
        {
            return httpResultRes.Exception!;
        }

        // Deserializes the body into Metadata. A malformed body comes back as an error here.
        var httpContent =
            await httpResponse.Content.ReadFromJsonAsync<Logic.AppUpdate.Metadata>(cancellationToken).ToResult(true)
                .FreeContext();

        if (!httpContent)
        {
            return httpContent.Exception!;
        }

        var httpContentValue = httpContent.Value;

        // Branding comes from the local repository service, not from the server. Both version
        // strings are parsed by VersionInfo.FromString, which runs outside any Result wrapper.
        var result = new UpdateInfo
        {
            Branding = appRepositoryService.Branding,
            Version = VersionInfo.FromString(httpContentValue.Version),
            File = httpContentValue.File,
            ChangeLog = httpContentValue.Changelog,
            MinVersion = VersionInfo.FromString(httpContentValue.MinVersion),
            Mandatory = httpContentValue.Mandatory,
            Checksum = httpContentValue.Checksum
        };

        return result;
    }
}
