/*
 * Holds one outgoing email with its addresses, subject, body, retry count, status, mail-settings
 * choice and links to a profile and a sensor. All of these are plain get/set properties over
 * private fields with no checks. The constructor sets every string to "" and every number to zero,
 * so a new instance has no null strings until a caller assigns one. ToString gives a multi-line
 * text summary of part of the data.
 */
using System.Linq;

namespace dornevan.common
{
    public class ScheduledEmail
    {
        private int _retries;
        public int Retries
        {
            get
            {
                return _retries;
            }
            set
            {
                _retries = value;
            }
        }

        private string _body;
        public string Body
        {
            get
            {
                return _body;
            }
            set
            {
                _body = value;
            }
        }

        private string _subject;
        public string Subject
        {
            get
            {
                return _subject;
            }
            set
            {
                _subject = value;
            }
        }

        private string _from;
        public string From
        {
            get
            {
                return _from;
            }
            set
            {
                _from = value;
            }
        }

        private string _to;
        public string To
        {
            get
            {
                return _to;
            }
            set
            {
                _to = value;
            }
        }

        private int _profileId;
        public int ProfileId
        {
            get
            {
                return _profileId;
            }
            set
            {
                _profileId = value;
            }
        }

        private string _sensor;
        public string Sensor
        {
            get
            {
                return _sensor;
            }
            set
            {
                _sensor = value;
            }
        }

        private string _status;
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        private bool _isHtml;
        public bool IsHtml
        {
            get
            {
                return _isHtml;
            }
            set
            {
                _isHtml = value;
            }
        }

        /// <summary>
        /// Defaults are IsHtml false, Retries and ProfileId 0, UseMailSettings useDefault, and
        /// every string empty.
        /// </summary>
        public ScheduledEmail()
        {
            IsHtml = false;
            Status = "";
            Sensor = "";
            ProfileId = 0;
            To = "";
            From = "";
            Subject = "";
            Body = "";
            Retries = 0;
            UseMailSettings = ReportMailSettings.useDefault;
        }

        private ReportMailSettings _useMailSettings;
        public ReportMailSettings UseMailSettings
        {
            get
            {
                return _useMailSettings;
            }
            set
            {
                _useMailSettings = value;
            }
        }
        /// <summary>
        /// The numeric values are fixed explicitly, so they stay stable when stored or compared as
        /// numbers. useDefault is 0, which is also what an unassigned field of this type holds.
        /// </summary>
        public enum ReportMailSettings
        {
            useDefault = 0,
            useGmail = 1,
            useNewAlertsEmailSettingsUP = 2,
            useNewAlertsEmailSettingsDOWN = 3,
        }

        /// <summary>
        /// Writes To, From, Subject, Body, IsHtml and Retries on separate lines joined by "\n".
        /// ProfileId, Sensor, Status and UseMailSettings are left out. Concat on the object array
        /// turns the bool into "False" or "True" and the int into digits. For a new instance the
        /// result is "To: \nFrom: \nSubject: \nBody: \nIsHtml: False\nRetries: 0".
        /// </summary>
        public override string ToString()
        {
            return string.Concat(new object[] { "To: ", To, "\nFrom: ", From, "\nSubject: ", Subject, "\nBody: ", Body, "\nIsHtml: ", IsHtml, "\nRetries: ", Retries });
        }
    }
}
