/*
 * Holds the SMTP host, port, SSL and account credentials used for alerting, in a primary group, a
 * GMail group and two extra account pairs, and builds one shared instance on first use. The
 * Default getter creates an instance, asks SettingsFile.LoadSettings to deserialize
 * AlertingSettings.xml from the application base directory into it, and keeps the loaded object on
 * success. On a failed load it logs a warning and keeps the constructor-built defaults. Any
 * exception during this is swallowed.
 */
using System;
using System.IO;

namespace dornevan.common
{
    public class AlertingSettings : SettingsFile
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(AlertingSettings));

        private static AlertingSettings _defaultInstance;

        private string _adminEmailAddress;
        private string _smtpHost;
        private int _smtpPort;
        private string _emailFrom;
        private string _emailUsername;
        private string _emailPassword;
        private bool _smtpIsSsl;

        private string _smtpHost_GMail;
        private int _smtpPort_GMail;
        private string _emailUsername_GMail;
        private string _emailPassword_GMail;
        private bool _smtpIsSsl_GMail;

        private string _emailUsername_NewUP;
        private string _emailPassword_NewUP;
        private string _emailUsername_NewDOWN;
        private string _emailPassword_NewDOWN;

        /// <summary>
        /// XmlSerializer also calls this parameterless constructor, so a settings file without an
        /// SmtpPort element still yields port 25.
        /// </summary>
        public AlertingSettings() { SmtpPort = 25; }
        
        public string AdminEmailAddress { get { return _adminEmailAddress; } set { _adminEmailAddress = value; } }
        public string SmtpHost { get { return _smtpHost; } set { _smtpHost = value; } }
        public int SmtpPort { get { return _smtpPort; } set { _smtpPort = value; } }
        public string EmailFrom { get { return _emailFrom; } set { _emailFrom = value; } }
        public string EmailUsername { get { return _emailUsername; } set { _emailUsername = value; } }
        public string EmailPassword { get { return _emailPassword; } set { _emailPassword = value; } }
        public bool SmtpIsSsl { get { return _smtpIsSsl; } set { _smtpIsSsl = value; } }

        public string SmtpHost_GMail { get { return _smtpHost_GMail; } set { _smtpHost_GMail = value; } }
        public int SmtpPort_GMail { get { return _smtpPort_GMail; } set { _smtpPort_GMail = value; } }
        public string EmailUsername_GMail { get { return _emailUsername_GMail; } set { _emailUsername_GMail = value; } }
        public string EmailPassword_GMail { get { return _emailPassword_GMail; } set { _emailPassword_GMail = value; } }
        public bool SmtpIsSsl_GMail { get { return _smtpIsSsl_GMail; } set { _smtpIsSsl_GMail = value; } }

        public string EmailUsername_NewUP { get { return _emailUsername_NewUP; } set { _emailUsername_NewUP = value; } }
        public string EmailPassword_NewUP { get { return _emailPassword_NewUP; } set { _emailPassword_NewUP = value; } }
        public string EmailUsername_NewDOWN { get { return _emailUsername_NewDOWN; } set { _emailUsername_NewDOWN = value; } }
        public string EmailPassword_NewDOWN { get { return _emailPassword_NewDOWN; } set { _emailPassword_NewDOWN = value; } }

        public static AlertingSettings Default
        {
            get
            {
                if (_defaultInstance == null)
                {
                    try
                    {
                        // The local is typed as SettingsFile because LoadSettings takes its target
                        // as ref SettingsFile. Assigning _defaultInstance before loading means
                        // even a failed load leaves a default-valued object in place.
                        SettingsFile tempSettings = new AlertingSettings();
                        _defaultInstance = (AlertingSettings)tempSettings;
                        if (!LoadSettings(Path.Combine( AppDomain.CurrentDomain.BaseDirectory , "AlertingSettings.xml"), ref tempSettings))
                        {
                            _log.Warn("Default settings may contain wrong values due to error reading file");
                        }
                        // After a successful load tempSettings points to the newly deserialized
                        // object, whose FilePath is set to the XML path; after a failure it is
                        // still the constructor-built instance.
                        _defaultInstance = (AlertingSettings)tempSettings;
                    }
                    catch
                    {
                        
                    }
                }
                // Once _defaultInstance is set, later calls return it without rereading the file,
                // so edits to the XML take effect only in a new process.
                return _defaultInstance;
            }
        }
    }
}
