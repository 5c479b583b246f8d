/*
 * Keeps the program's directory paths in settable static properties, all worked out once in the
 * static constructor from the folder of the entry assembly. Each path ends with a backslash so
 * file names can be appended directly. Setting BasePath later does not update the folders derived
 * from it. MakeSureRequiredDirectoriesExist creates any of them that are missing.
 */
using System;
using System.IO;
using System.Reflection;

namespace dornevan.common
{
    public static class FileSystemUtil
    {
        private static string _emailTestPath;
        private static string _testPath;
        private static bool _ignoreWatchers;
        private static string _appPath;
        private static string _tempPath;
        private static string _dataPath;
        private static string _profilesDirPath;
        private static string _basePath;

        static FileSystemUtil()
        {
            // Defaults to false; nothing in this class reads it.
            IgnoreWatchers = false;

            AppPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); 
            // Adds a trailing backslash, so a folder like "C:\app" becomes "C:\app\" and
            // ProfilesDirPath becomes "C:\app\profiles\".
            if (!AppPath.EndsWith("\\"))
                AppPath = AppPath + "\\";
            BasePath = AppPath;
            ProfilesDirPath = BasePath + "profiles\\";
            DataPath = BasePath + "data\\";
            TempPath = BasePath + "temp\\";
            TestPath = BasePath + "test\\";
            EmailTestPath = BasePath + "emailtest\\";
        }

        public static string EmailTestPath
        {
            get { return _emailTestPath; }
            set { _emailTestPath = value; }
        }
        public static string TestPath
        {
            get { return _testPath; }
            set { _testPath = value; }
        }
        public static bool IgnoreWatchers
        {
            get { return _ignoreWatchers; }
            set { _ignoreWatchers = value; }
        }
       
        public static string AppPath
        {
            get { return _appPath; }
            set { _appPath = value; }
        }
        public static string TempPath
        {
            get { return _tempPath; }
            set { _tempPath = value; }
        }
        public static string DataPath
        {
            get { return _dataPath; }
            set { _dataPath = value; }
        }
        public static string ProfilesDirPath
        {
            get { return _profilesDirPath; }
            set { _profilesDirPath = value; }
        }
        public static string BasePath
        {
            get { return _basePath; }
            set { _basePath = value; }
        }

        /// <summary>
        /// Uses the current property values, so paths reassigned before this call are the ones
        /// created.
        /// </summary>
        public static void MakeSureRequiredDirectoriesExist()
        {
            MakeSureDirectoryExists(BasePath);
            MakeSureDirectoryExists(ProfilesDirPath);
            MakeSureDirectoryExists(DataPath);
            MakeSureDirectoryExists(TempPath);

            MakeSureDirectoryExists(TestPath);
            MakeSureDirectoryExists(EmailTestPath);

        }

        /// <summary>
        /// Creates the directory only when it is missing; DirectoryInfo.Create also creates missing
        /// parent folders. A DirectoryInfo is returned in both cases.
        /// </summary>
        public static DirectoryInfo MakeSureDirectoryExists(string directoryPath)
        {
            DirectoryInfo di = new DirectoryInfo(directoryPath);
            if (!di.Exists)
                di.Create();
            return di;
        }

    }
}
