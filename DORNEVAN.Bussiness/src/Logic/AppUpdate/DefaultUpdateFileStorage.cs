/*
 * Places update packages in a folder under the system temp directory, with a subfolder for their
 * unpacked contents. The constructor fixes both base paths once. Each lookup passes the base path
 * through EvaluatePath before combining it with a name.
 */
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.AppUpdate
{
  internal sealed class DefaultUpdateFileStorage : IUpdateFileStorage
  {
    private const string DefaultPakExtension = "7z";
    private const string DefaultFileStorageFolder = "FlashProgFileStorage";
    private const string UpkFileStorageFolder = "UnpackedGarbage";
    private const string DefaultPakExtensionFilter = "*." + DefaultPakExtension;

    private readonly string fileStoragePath;
    private readonly string unpackedStoragePath;

    public DefaultUpdateFileStorage()
    {
      var systemTemp = Path.GetTempPath();
      fileStoragePath = Path.Combine(path1: systemTemp, path2: DefaultFileStorageFolder);
      unpackedStoragePath = Path.Combine(path1: fileStoragePath, path2: UpkFileStorageFolder);
    }

    public string GetFilePathFor(string name) => Path.Combine(
      fileStoragePath.EvaluatePath(),
      name);

    /// <summary>
    /// The extension is dropped to name the unpack folder, so "pkg.7z" maps to a "pkg" folder under
    /// the unpacked path, and the combined result goes through EvaluatePath again.
    /// </summary>
    public string GetUnpackPathFor(string name) => Path.Combine(
        unpackedStoragePath.EvaluatePath(),
        Path.GetFileNameWithoutExtension(name))
      .EvaluatePath();

    /// <summary>
    /// Only .7z files directly in the storage folder match. The catch covers exceptions from the
    /// call itself, not ones raised later while the caller iterates.
    /// </summary>
    public IEnumerable<string> ListAllPackages()
    {
      var availableFiles = fileStoragePath.EvaluatePath();
      try
      {
        return Directory.EnumerateFiles(
          path: availableFiles,
          searchPattern: DefaultPakExtensionFilter);
      }
      catch (Exception)
      {
        return Array.Empty<string>();
      }
    }
  }
}
