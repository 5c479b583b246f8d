/*
 * Deletes files ending in .old from the current working directory, then asks the update storage to
 * clear its own leftovers. It runs synchronously and wraps the outcome in a completed ValueTask.
 */
using DORNEVAN.Bussiness.Logic.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.AppUpdate.Handlers;

internal sealed class CleanupUpdateHandler : IQueryHandler<CleanupUpdateRequest, Result>
{
    private readonly IUpdateFileStorage updateFileStorage;
    
    public CleanupUpdateHandler(IUpdateFileStorage updateFileStorage)
    {
        this.updateFileStorage = updateFileStorage ?? throw new ArgumentNullException(nameof(updateFileStorage));
    }

    public ValueTask<Result> HandleAsync(CleanupUpdateRequest request, CancellationToken ct = default)
    {
        // The request fails only if the directory cannot be read or listed.
        var execPath = Result.Try(() => Environment.CurrentDirectory);
        if (!execPath)
            return ValueTask.FromResult(Result.Error(execPath.Exception));
        
        var executionPath = execPath.Value;
        var oldFiles = Result.Try(() => Directory.GetFiles(executionPath, "*.old"));
        if (!oldFiles)
            return ValueTask.FromResult(Result.Error(oldFiles.Exception));
        
        var oldFilesVal = oldFiles.Value;
        if (oldFilesVal.Length > 0)
        {
            foreach (var oldFile in oldFilesVal)
            {
                // A failed delete is ignored, so one locked file neither stops the remaining
                // deletes nor fails the request.
                Result.Try(() => File.Delete(oldFile));
            }
        }
        
        updateFileStorage.CleanupGarbage();
        
        return ValueTask.FromResult(Result.Ok());
    }
}
