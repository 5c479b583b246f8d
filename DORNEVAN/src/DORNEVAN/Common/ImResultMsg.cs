using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using log4net;

namespace dornevan.common
{
    // SQS message type for measurement result
    public class ImResultMsg
    {
        public Guid _uniqueId;      // (inout) message identifier
        public string _serverTag;   // (out) primary key value
        public int _sensorId;       // (out) sensor definition table entry
        public int _retCode;        // (out) return code
        public string _retText;     // (out) short text description
        public int _runTime;        // (out) running time in msec
        public string _screenshotUrl; // (out) URL for screenshot file
        public bool _feedback;      // (out) feedback reqd
        public string _clientTag;   // (inout) tag is set by Server and retrieved by Client
        public DateTime _timestamp; // (out) message timestamp
        public bool _iimInitFailed;
        public string _macroName;   // (out) name of the macro/test/profile
        public string _harUrl;      // (out) URL for har file
        public string _perflogUrl;  // (out) URL for performanc elog
        public List<string> _subTaskNames;    // (out) what are the SubTask names?
        public List<int> _subTaskRuntimes;    // (out) what are the runtime for each respective subTask?

        /// <summary>
        /// Field order in ToString and the index order in FromString must stay in step; new fields
        /// go at the end.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(ImResultMsg));

        private static String LIST_DELIMITER = "##ListDelimiter##";
        private static String BACKSLASH_REPLACEMENT = "#BSR#";
        // Default constructor with XML serialization/deserialization support
        public ImResultMsg()
        {
            _serverTag = "";
            _sensorId = 0;
            _retCode = 0;
            _retText = "";
            _runTime = 0;
            _feedback = false;
            _clientTag = "";
            _timestamp = DateTime.UtcNow;
            _iimInitFailed = false;
            _macroName = "";
            _harUrl = "";
            _perflogUrl = "";
            _subTaskNames = new List<string>();
            _subTaskRuntimes = new List<int>();
        }

        // Serializes current object and returns as string
        public String Serialize()
        {
            var typeOfObj = typeof(ImResultMsg);
            var serializer = new XmlSerializer(typeOfObj);
            var writer = new System.IO.StringWriter();
            serializer.Serialize(writer, this);
            var serialized = writer.ToString();
            return serialized;
        }

        // Deserializes current object from string
        public ImResultMsg(String serializedResultMsg)
        {
            var typeOfObj = typeof(ImResultMsg);
            var serializer = new XmlSerializer(typeOfObj);
            var reader = new System.IO.StringReader(serializedResultMsg);
            var deserialized = (ImResultMsg)serializer.Deserialize(reader);

            _clientTag = deserialized._clientTag;
            _feedback = deserialized._feedback;
            _harUrl = deserialized._harUrl;
            _iimInitFailed = deserialized._iimInitFailed;
            _macroName = deserialized._macroName;
            _perflogUrl = deserialized._perflogUrl;
            _retCode = deserialized._retCode;
            _retText = deserialized._retText;
            _runTime = deserialized._runTime;
            _screenshotUrl = deserialized._screenshotUrl;
            _sensorId = deserialized._sensorId;
            _serverTag = deserialized._serverTag;
            _timestamp = deserialized._timestamp;
            _uniqueId = deserialized._uniqueId;
            _subTaskNames = deserialized._subTaskNames;
            _subTaskRuntimes = deserialized._subTaskRuntimes;

            // Results serialized without sub-task lists come back with null here, so both lists
            // are recreated before padding.
            if (_subTaskNames == null) {
                _subTaskNames = new List<string>();
                _subTaskRuntimes = new List<int>();
            }


            // Pads both lists to at least five entries, with empty names and zero runtimes, so
            // consumers can index the first five sub-tasks.
            if (_subTaskNames.Count < 5)
                    for (int i = _subTaskNames.Count; i < 5; i++)
                    {
                        _subTaskNames.Add("");
                        _subTaskRuntimes.Add(0);
                    }
        }
        // Constructor with parameters
        public ImResultMsg(Guid unique, String serverTag, int sensorId, int retCode,
            String retText, int runTime, String screenshotUrl, String clientTag, bool iimInitFailed, string macroName,
            string harUrl, string perflogUrl, List<string> subTaskNames, List<int> subTaskRuntimes)
        {
            _uniqueId = unique;
            _serverTag = serverTag;
            _sensorId = sensorId;
            _retCode = retCode;
            _retText = retText;
            _runTime = runTime;
            _screenshotUrl = screenshotUrl;
            _feedback = false;
            _clientTag = clientTag;
            _timestamp = DateTime.UtcNow;
            _iimInitFailed = iimInitFailed;
            _macroName = macroName;
            _harUrl = harUrl;
            _perflogUrl = perflogUrl;
            _subTaskNames= subTaskNames;
            _subTaskRuntimes = subTaskRuntimes;
        }

        // Constructor with parameters without clientTag
        public ImResultMsg(Guid unique, String serverTag, int sensorId, int retCode,
            String retText, int runTime, String screenshotUrl, bool iimInitFailed, string macroName, 
            string harUrl, string perflogUrl, List<string> subTaskNames, List<int> subTaskRuntimes) : this(unique, serverTag, sensorId, retCode, retText, runTime, screenshotUrl, "", iimInitFailed, macroName, 
            harUrl, perflogUrl, subTaskNames, subTaskRuntimes)
        { }

        // Converts message to string
        public override string ToString()
        {
            var subTaskNames = new List<string>();
            foreach (var subTaskName in _subTaskNames) {
                // Not sure why, but if we use a backslash, then the subsequent message isn't parsed correctly
                // It seems that the message is split on the backslash in the java code, hence we replace
                // it at this point with a symbol that does not exist in the HAR names.
                subTaskNames.Add(subTaskName.Replace("\\", BACKSLASH_REPLACEMENT));
            }
            var subTaskRuntimes = new List<string>();
            foreach (var runtime in _subTaskRuntimes) {
                subTaskRuntimes.Add(runtime.ToString());
            }
            // Only the return text and macro name are Base64 encoded; the URLs and tags are
            // written raw and must not contain a backslash, or the fields after them shift.
            var m = "R" + "\\" + _uniqueId +
                "\\" + _serverTag +
                "\\" + _sensorId +
                "\\" + _retCode +
                "\\" + SQSUtil.ToBase64String(_retText) +
                "\\" + _runTime +
                "\\" + _screenshotUrl +
                "\\" + _feedback +
                "\\" + _clientTag +
                "\\" + _timestamp.ToBinary() +
                "\\" + _iimInitFailed +
                "\\" + SQSUtil.ToBase64String(_macroName) +
                "\\" + _harUrl +
                "\\" + _perflogUrl +
                "\\" + string.Join(LIST_DELIMITER, subTaskNames.ToArray()) +
                "\\" + string.Join(LIST_DELIMITER, subTaskRuntimes.ToArray());
            return m;
        }

        // Converts message from string
        public static ImResultMsg FromString(string msg)
        {
            try
            {
                char[] sep = { '\\' };
                var flds = msg.Split(sep);
                if (flds[0] != "R")
                {
                    return null;
                }
                var m = new ImResultMsg();
                m._uniqueId = new Guid(flds[1]);
                m._serverTag = flds[2];
                m._sensorId = int.Parse(flds[3]);
                m._retCode = int.Parse(flds[4]);
                m._retText = SQSUtil.FromBase64String(flds[5]);
                m._runTime = int.Parse(flds[6]);
                m._screenshotUrl = flds[7];
                m._feedback = Boolean.Parse(flds[8]);
                m._clientTag = flds[9];
                var t = long.Parse(flds[10]);
                m._timestamp = DateTime.FromBinary(t);
                m._iimInitFailed = Boolean.Parse(flds[11]);
                m._macroName = SQSUtil.FromBase64String(flds[12]);

                // Fewer than 14 fields means no HAR or performance log URL was sent; the next
                // branch also covers this case.
                if (flds.Length <= 13)
                {
                    m._harUrl = string.Empty;
                    m._perflogUrl = string.Empty;
                }
                // This is a backward compatible change, added for the upgrade
                if (flds.Length <= 15) {
                    m._harUrl = flds.Length > 13 ? flds[13] : string.Empty;
                    m._perflogUrl = flds.Length > 14 ? flds[14] : string.Empty;
                    m._subTaskNames  =new List<string>();
                    for(int i = 1; i <= 5; i++ )
                         m._subTaskNames.Add("");

                    m._subTaskRuntimes = new List<int>();
                    for (int i = 1; i <= 5; i++)
                        m._subTaskRuntimes.Add(0);

                }                
                else
                {
                    m._harUrl = flds[13];
                    m._perflogUrl = flds[14];
                    // If either list field is empty both lists stay empty from the default
                    // constructor, so names and runtimes never get out of step through this check.
                    if (!string.IsNullOrEmpty(flds[15]) && !string.IsNullOrEmpty(flds[16])) {
                        // Regex.Split is used for the multi-character delimiter; the delimiter
                        // contains no regex metacharacters, so it matches literally.
                        var subTaskNamesArray = System.Text.RegularExpressions.Regex.Split(flds[15], LIST_DELIMITER);
                        var subTaskRuntimesArray = System.Text.RegularExpressions.Regex.Split(flds[16], LIST_DELIMITER);
                        foreach (var subTaskName in subTaskNamesArray) {
                            // Not sure why, but if we use a backslash, then the subsequent message isn't parsed correctly
                            // It seems that the message is split on the backslash in the java code, hence we replace
                            // it at this point with a symbol that does not exist in the HAR names.
                            m._subTaskNames.Add(subTaskName.Replace(BACKSLASH_REPLACEMENT, "\\"));
                        }
                        foreach (var runtime in subTaskRuntimesArray) {
                            m._subTaskRuntimes.Add(int.Parse(runtime));
                        }
                    }
                }
                return m;
            }
            catch (Exception ex)
            {
                Log.Error("ImResultMsg Exception: " + ex + ", message = " + msg);
            }
            return null;
        }

        // Checks if provided message
        public Boolean IsFeedbackMessage
        {
            get
            {
                return _feedback;
            }
        }
    }
}
