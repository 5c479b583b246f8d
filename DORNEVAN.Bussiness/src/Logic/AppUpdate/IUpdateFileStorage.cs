using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.AppUpdate;

/// <summary>
/// Implements file storage that is used for downloading and unpacking application programs.
/// </summary>
internal interface IUpdateFileStorage
{
    string GetFilePathFor(string name);

    string GetUnpackPathFor(string name);

    IEnumerable<string> ListAllPackages();

    /// <summary>
    /// Deletes every path that ListAllPackages returns, one by one, with each delete wrapped in
    /// Result.Try.
    /// </summary>
    void CleanupGarbage()
    {
        var packages = ListAllPackages();
        foreach (var package in packages)
            Result.Try(() => File.Delete(package));
    }
}
