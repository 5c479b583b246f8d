using System;
using System.IO;
using System.Xml.Serialization;
using Amazon.S3;
using Amazon.S3.Model;
using log4net;

namespace dornevan.common
{
    /// <summary>
    /// Base for settings objects loaded from XML. XmlIgnore keeps the parent links and paths out of
    /// the serialized file.
    /// </summary>
    public abstract class SettingsFile
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SettingsFile));
        
        [XmlIgnore()]
        public SettingsFile ParentSettings { get; set; }
        [XmlIgnore()]
        public string ParentFolder { get; set; }

        private string _filePath = "";
        [XmlIgnore()]
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                // Keeps everything up to and including the last backslash. For example
                // "C:\app\cfg\a.xml" gives "C:\app\cfg\". With no backslash, LastIndexOf returns
                // -1, so the folder becomes "".
                ParentFolder = _filePath.Substring(0, _filePath.LastIndexOf("\\") + 1);
            }
        }


        protected SettingsFile()
        {
            ParentSettings = null;
            // BaseDirectory normally ends in a backslash, so this is usually the whole base
            // directory.
            ParentFolder = AppDomain.CurrentDomain.BaseDirectory.Substring(0, AppDomain.CurrentDomain.BaseDirectory.LastIndexOf("\\") + 1);
        }
        
        /// <summary>
        /// Loads a settings xml file into the provided SettingsFile object 
        /// </summary>
        /// <param name="filePath">Path to the xml file</param>
        /// <param name="settingsObject">Object to load the settings into</param>
        /// <returns>true on success (also partial) otherwise false</returns>
        public static bool LoadSettings(string filePath, ref SettingsFile settingsObject)
        {
            // The serializer is built from the runtime type of settingsObject, so that object must
            // not be null. It also decides which subclass the file is read as.
            XmlSerializer ser = new XmlSerializer(settingsObject.GetType());
            FileStream fs = null;
            SettingsFile newSettingsObject = null;

            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // If this line or the file open fails, newSettingsObject stays null and the
                // caller's object is left unchanged.
                newSettingsObject = (SettingsFile)ser.Deserialize(fs);
                // Setting FilePath also moves ParentFolder to the file's folder.
                newSettingsObject.FilePath = filePath;
            }
            catch (Exception ex)
            {
                Log.Error("LoadSettings failed: " + ex);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

            if (newSettingsObject != null)
            {
                // Only a successful load replaces the caller's reference. Errors are logged and
                // reported as false, never thrown.
                settingsObject = newSettingsObject;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a list of all settings file available in a specific directory.
        /// </summary>
        /// <param name="path">Path to the settings folder</param>
        /// <returns>List of settings file names. No path included.</returns>
        public string[] GetSubSettingsFiles(string path)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            // A missing folder is created, so the result is an empty array rather than an
            // exception.
            if (!dirInfo.Exists) dirInfo.Create();
            FileInfo[] fileInfos = dirInfo.GetFiles("*.xml");
            string[] fileNames = new string[fileInfos.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                fileNames[i] = fileInfos[i].Name;
            }
            return fileNames;
        }
  
    }

}
