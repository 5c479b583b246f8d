/*
 * Installs a downloaded update by unpacking its archive and replacing the .exe and .dll files in
 * the process's current directory. The archive and unpack paths come from IUpdateFileStorage for
 * the request's file name, the same lookup the download handler writes to. The current binaries
 * are first renamed with an .old suffix, then the unpacked ones are copied in. A failed copy moves
 * every renamed file back and rethrows, and any exception ends as Result.Error.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Api.AppUpdate;
using DORNEVAN.Bussiness.Logic.AppUpdate;
using DORNEVAN.Common;
using SharpCompress.Archives;
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.AppUpdate.Handlers;

sealed class InstallUpdateHandler : IQueryHandler<InstallUpdateRequest, Result>
{
    private readonly IUpdateFileStorage updateFileStorage;

    public InstallUpdateHandler(IUpdateFileStorage updateFileStorage)
    {
        this.updateFileStorage = updateFileStorage ?? throw new ArgumentNullException(nameof(updateFileStorage));
    }

    public async ValueTask<Result> HandleAsync(InstallUpdateRequest request, CancellationToken ct = default)
    {
        try
        {
            ct.ThrowIfCancellationRequested();

            var binaryPath = updateFileStorage.GetFilePathFor(request.Info.File);
            var unpackPath = updateFileStorage.GetUnpackPathFor(request.Info.File);

            using var zip = ArchiveFactory.Open(binaryPath);
            // Unpacking finishes before the current directory is touched, so a bad archive leaves
            // the installed files unchanged.
            await zip.WriteToDirectoryAsync(unpackPath, cancellationToken: ct);

            var currentDirecory = Environment.CurrentDirectory;

            // Only top-level files are taken; subfolders are neither renamed nor replaced.
            var libs = Directory.GetFiles(currentDirecory, "*.exe");
            var deps = Directory.GetFiles(currentDirecory, "*.dll");
            var moved = libs.Concat(deps).ToArray();
            foreach (var file in moved)
            {
                // Overwrite replaces any .old file left by an earlier install.
                File.Move(file, file + ".old", overwrite: true);
            }

            var unpackedLibs = Directory.GetFiles(unpackPath, "*.exe");
            var unpackedDeps = Directory.GetFiles(unpackPath, "*.dll");
            foreach (var file in unpackedLibs.Concat(unpackedDeps).ToArray())
            {
                var extractFrom = Path.GetFileName(file);
                var extractTo = Path.Combine(currentDirecory, extractFrom);
                try
                {
                    // No overwrite is needed, because the rename step freed each existing name.
                    File.Copy(file, extractTo);
                }
                catch
                {
                    foreach (var original in moved)
                    {
                        File.Move(original + ".old", original, overwrite: true);
                    }
                    throw;
                }
            }

            return Result.Ok();
        } catch (Exception e)
        {
            return Result.Error(e);
        }
    }
}
