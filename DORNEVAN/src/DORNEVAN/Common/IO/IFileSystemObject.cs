/*
 * Static abstract factories: one builds a file-system reference type from a path, the other reads
 * a result asynchronously from a file.
 */
using System.Threading.Tasks;

namespace DORNEVAN.Common.IO;


internal interface IFileSystemObjectCreator<T>
    where T : FileSystemReference, IFileSystemObjectCreator<T>
{
  public static abstract T Create(string path);
}

internal interface IFileReader<TResult>
{
  public static abstract Task<TResult> FromFileAsync(FileReference fileReference, CancellationToken cancellationToken);
}
