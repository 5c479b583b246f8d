using System;
using System.IO;

namespace DORNEVAN.Common.IO;

public static class DirectoryUtils
{
    /// <summary>
    /// Correct a case sensitive path
    /// </summary>
    /// <param name="info"></param>
    /// <returns>The real case directory</returns>
    public static DirectoryInfo FindCorrectCase(DirectoryInfo info)
	{
		// If we're not at a top level directory, fix up the case from the parent
		DirectoryInfo? parent = info.Parent;
		if(parent == null)
		{
			// This is a top level directory. We need to force Windows drive letters to upper case as .NET will return them in lower case.
			string fullName = info.FullName;
			// Only a lower-case letter followed by a colon is changed, e.g. "c:\" becomes "C:\".
			if(fullName.Length >= 2 && fullName[0] >= 'a' && fullName[0] <= 'z' && fullName[1] == ':')
			{
				return new DirectoryInfo(char.ToUpper(fullName[0]) + fullName.Substring(1));
			}
			return info;
		}

		// Find the correct case of the parent, and check that we exist
		parent = FindCorrectCase(parent);
		// Only an existing directory is matched against its parent's entries. A missing one keeps
		// the name as given.
		if(info.Exists)
		{
			// Look for an entry that matches, ignoring case
			try
			{
				foreach(DirectoryInfo x in parent.EnumerateDirectories())
				{
					// The first entry whose name matches under FileSystemReference.Comparison
					// supplies the real casing.
					if(string.Equals(x.Name, info.Name, FileSystemReference.Comparison))
					{
						return x;
					}
				}
			}
			catch(Exception)
			{
			}
		}

		// Otherwise just ignore the case
		return new DirectoryInfo(Path.Combine(parent.FullName, info.Name));
	}

    /// <summary>
    /// Clears a directory recursively
    /// </summary>
    /// <param name="path">Directory to clear</param>
    public static void ClearRecursive(DirectoryReference path)
    {
        // Removes everything inside the directory but keeps the directory itself.
        void ClearRecursive(DirectoryInfo directoryInfo)
        {
            // Delete the files
            foreach (var file in directoryInfo.GetFiles())
                file.Delete();

            // Delete child folders
            foreach (var subDirectoryInfo in directoryInfo.GetDirectories())
                subDirectoryInfo.Delete(true);
        }

        var directoryInfo = path.ToDirectoryInfo();
        // Creating a missing directory first means the call always ends with an existing, empty
        // directory.
        if (!directoryInfo.Exists)
            directoryInfo.Create();
        ClearRecursive(directoryInfo);
    }
}
