using System;
using System.Xml.Serialization;

namespace dornevan.common
{
    // SQS message type for measurement request
    public class ImMeasurementMsg
    {
        // Stamps
        public Guid _uniqueId;      // (in) message identifier
        public int _pid;            // (in) ID of the requested profile
        public string _serverTag;   // (in) primary key value
        public int _sensorId;       // (in) defines sensor to be executed
        public int _partCount;      // (in) if macro is longer than supporded by SQS message, this is number of SQS messages to be sent
        public int _multipartId;    // (in) for multipart messages this specifies the number of this message (0 for _partCount = 1)
        public string _macro;       // (in) macro
        public int _timeout;        // (in) sensor timeout in sec
        public string _browser;     // (in) browser type - use SensorConfigCache.BROWSER_* as values in this field
        public int _retriesLeft;    // (in) number of allowed retries
        public bool _feedbackReqd;  // (in) feedback to be sent back to MGR
        public string _userName;    // (in) Profile Login (not user login)
        public string _macroName;   // (in) name of the macro/test/profile
        public string _clientTag;   // (in) the destination servers associated with the Iim - ;Server1;Server2;Server3, separated by ";"
        public DateTime _timestamp; // (in) message timestamp
        public bool _screenshotReqd; // (in) put this in again so the java server still works properly
        public string _clientTagExcept; // (in) the destination servers to be excepted - ;Server1;Server2;Server3,...
        public RequireResults _takeScreenshot; // (in) controls when to take screenshots
        public RequireResults _exportHar; // (in) controls when to export har json
        public RequireResults _logPerformance; // (in) controls when to log performance stats

        // Default constructor with XML serialize/deserialize support
        public ImMeasurementMsg()
        {
            _serverTag = "";
            _sensorId = 0;
            _partCount = 1;
            _multipartId = 0;
            _macro = "";
            _timeout = 0;
            _browser = "";
            _retriesLeft = 0;
            _feedbackReqd = false;
            _userName = "";
            _macroName = "";
            _clientTag = "";
            _timestamp = DateTime.MinValue;
            _screenshotReqd = false;
            _clientTagExcept = "";
            _takeScreenshot = RequireResults.OnErrorOnly;
            _exportHar = RequireResults.No;
            _logPerformance = RequireResults.Yes;
        }

        // Serializes current object and returns as string
        public String Serialize()
        {
            var typeOfObj = typeof(ImMeasurementMsg);
            var serializer = new XmlSerializer(typeOfObj);
            var writer = new System.IO.StringWriter();
            serializer.Serialize(writer, this);
            var serialized = writer.ToString();
            return serialized;
        }

        // Deserializes current object from string
        public ImMeasurementMsg(String serializedImMeasurementMsg)
        {
            var typeOfObj = typeof(ImMeasurementMsg);
            var serializer = new XmlSerializer(typeOfObj);
            var reader = new System.IO.StringReader(serializedImMeasurementMsg);
            var deserialized = (ImMeasurementMsg)serializer.Deserialize(reader);

            _browser = deserialized._browser;
            _clientTag = deserialized._clientTag;
            _clientTagExcept = deserialized._clientTagExcept;
            _exportHar = deserialized._exportHar;
            _feedbackReqd = deserialized._feedbackReqd;
            _logPerformance = deserialized._logPerformance;
            _macro = deserialized._macro;
            _macroName = deserialized._macroName;
            _multipartId = deserialized._multipartId;
            _partCount = deserialized._partCount;
            _pid = deserialized._pid;
            _retriesLeft = deserialized._retriesLeft;
            _screenshotReqd = deserialized._screenshotReqd;
            _sensorId = deserialized._sensorId;
            _serverTag = deserialized._serverTag;
            _takeScreenshot = deserialized._takeScreenshot;
            _timeout = deserialized._timeout;
            _timestamp = deserialized._timestamp;
            _uniqueId = deserialized._uniqueId;
            _userName = deserialized._userName;
        }

        // Constructors with parameters
        public ImMeasurementMsg(
            Guid unique,
            string serverTag,
            int sensorId,
            string macro,
            string macroName,
            int timeout,
            string browser,
            int retriesLeft,
            bool feedbackReqd,
            string userName,
            string destServer,
            RequireResults screenshotReqd,
            string clientTagExcept,
            RequireResults takeScreenshot,
            RequireResults exportHar,
            RequireResults logPerformance)
        {
            _uniqueId = unique;
            _serverTag = serverTag;
            _sensorId = sensorId;
            _partCount = 1;
            _multipartId = 0;
            _macro = macro;
            _timeout = timeout;
            _browser = browser;
            _retriesLeft = retriesLeft;
            _feedbackReqd = feedbackReqd;
            _userName = userName;
            _macroName = macroName;
            _clientTag = destServer;
            _timestamp = DateTime.MinValue;
            _screenshotReqd = screenshotReqd == RequireResults.Yes ? true : false;
            _clientTagExcept = clientTagExcept;
            _takeScreenshot = takeScreenshot;
            _exportHar = exportHar;
            _logPerformance = logPerformance;
        }

        public ImMeasurementMsg(
            int sensorId,
            string macro,
            string macroName,
            int timeout,
            string browser,
            int retriesLeft,
            bool feedbackReqd,
            string userName,
            string destServer,
            RequireResults screenshotReqd,
            string clientTagExcept,
            RequireResults takeScreenshot,
            RequireResults exportHar,
            RequireResults logPerformance)
        {
            _serverTag = "";        // This is set on SQSQueue.Send()
            _sensorId = sensorId;
            _partCount = 1;        // Could be set on ToStringMultipart()
            _multipartId = 0;        // Could be set on ToStringMultipart()
            _macro = macro;
            _timeout = timeout;
            _browser = browser;
            _retriesLeft = retriesLeft;
            _feedbackReqd = feedbackReqd;
            _userName = userName;
            _macroName = macroName;
            _clientTag = destServer;
            _timestamp = DateTime.MinValue;        // This is set on SQSQueue.Send()
            _screenshotReqd = screenshotReqd == RequireResults.Yes ? true : false;
            _clientTagExcept = clientTagExcept;
            _takeScreenshot = takeScreenshot;
            _exportHar = exportHar;
            _logPerformance = logPerformance;
        }

        public ImMeasurementMsg(
            int sensorId,
            string macro,
            string macroName,
            int timeout,
            string browser,
            int retriesLeft,
            bool feedbackReqd,
            string userName,
            string destServer,
            bool screenshotReqd,
            string clientTagExcept)
        {
            _serverTag = "";        // This is set on SQSQueue.Send()
            _sensorId = sensorId;
            _partCount = 1;        // Could be set on ToStringMultipart()
            _multipartId = 0;        // Could be set on ToStringMultipart()
            _macro = macro;
            _timeout = timeout;
            _browser = browser;
            _retriesLeft = retriesLeft;
            _feedbackReqd = feedbackReqd;
            _userName = userName;
            _macroName = macroName;
            _clientTag = destServer;
            _timestamp = DateTime.MinValue;        // This is set on SQSQueue.Send()
            _screenshotReqd = screenshotReqd;
            _clientTagExcept = clientTagExcept;

            // for backward compatibility
            _takeScreenshot = screenshotReqd ? RequireResults.Yes : RequireResults.No;
            _exportHar = RequireResults.No;
            _logPerformance = RequireResults.Yes;
        }

        // Converts message to string
        public override string ToString()
        {
            // Fields are joined with a backslash in a fixed order that FromString reads back by
            // index, so any new field must be appended at the end. The macro and macro name are
            // Base64 encoded so that backslashes inside them cannot shift the fields; the other
            // string fields are written raw and must not contain a backslash.
            var m = "M" +
                    "\\" + _uniqueId +
                    "\\" + _serverTag +
                    "\\" + _partCount +
                    "\\" + _multipartId +
                    "\\" + _sensorId +
                    "\\" + SQSUtil.ToBase64String(_macro) +
                    "\\" + _browser +
                    "\\" + _timeout +
                    "\\" + _feedbackReqd.ToString() +
                    "\\" + _userName +
                    "\\" + SQSUtil.ToBase64String(_macroName) +
                    "\\" + _clientTag +
                    "\\" + _timestamp.ToBinary() +
                    "\\" + _screenshotReqd.ToString() +
                    "\\" + _clientTagExcept +
                    "\\" + (byte)_takeScreenshot +
                    "\\" + (byte)_exportHar +
                    "\\" + (byte)_logPerformance;
            return m;
        }

        // Converts message to set of strings, and splits long message
        public string[] ToStringMultipart(int maxPart)
        {
            // Only the macro length is measured against maxPart; the other fields and the Base64
            // growth of the chunk are added on top of maxPart in each message.
            if (_macro.Length <= maxPart)        // Only one message to be sent
            {
                return new string[] { ToString() };
            }

            // Convert to multipart message
            int numPart = _macro.Length / maxPart;
            int remainder = _macro.Length % maxPart;
            if (0 != remainder)
            {
                ++numPart;
            }
            var parts = new string[numPart];
            int len = _macro.Length;
            int ofs = 0;
            int i = 0;
            // Full chunks advance ofs and i; the final short chunk ends the loop by setting len to
            // zero, leaving i pointing at that last part.
            while (len > 0)
            {
                if (len < maxPart)
                {
                    parts[i] = _macro.Substring(ofs, len);
                    len = 0;
                }
                else
                {
                    parts[i] = _macro.Substring(ofs, maxPart);
                    ofs += maxPart;
                    len -= maxPart;
                    ++i;
                }
            }
            // Every part repeats all header fields, with numPart as the part count and j as the
            // zero based part number, so the receiver can rebuild the macro in order from any
            // arrival order.
            var result = new string[numPart];
            for (int j = 0; j < numPart; ++j)
            {
                result[j] = "M" +
                    "\\" + _uniqueId +
                    "\\" + _serverTag +
                    "\\" + numPart +
                    "\\" + j +
                    "\\" + _sensorId +
                    "\\" + SQSUtil.ToBase64String(parts[j]) +
                    "\\" + _browser +
                    "\\" + _timeout +
                    "\\" + _feedbackReqd.ToString() +
                    "\\" + _userName +
                    "\\" + SQSUtil.ToBase64String(_macroName) +
                    "\\" + _clientTag +
                    "\\" + _timestamp.ToBinary() +
                    "\\" + _screenshotReqd.ToString() +
                    "\\" + _clientTagExcept +
                    "\\" + (byte)_takeScreenshot +
                    "\\" + (byte)_exportHar +
                    "\\" + (byte)_logPerformance;
            }
            return result;
        }

        // Converts message from string
        public static ImMeasurementMsg FromString(string msg)
        {
            // Any malformed input (too few fields, bad Guid, number or Base64) is caught and
            // turned into null, so callers must check for null rather than expect an exception.
            try
            {
                char[] sep = { '\\' };
                string[] flds = msg.Split(sep);
                if (flds[0] != "M")
                {
                    return null;
                }
                var m = new ImMeasurementMsg();
                m._uniqueId = new Guid(flds[1]);
                m._serverTag = flds[2];
                m._partCount = int.Parse(flds[3]);
                m._multipartId = int.Parse(flds[4]);
                m._sensorId = int.Parse(flds[5]);
                m._macro = SQSUtil.FromBase64String(flds[6]);
                m._browser = flds[7];
                m._timeout = int.Parse(flds[8]);
                m._feedbackReqd = Boolean.Parse(flds[9]);
                m._userName = flds[10];
                m._macroName = SQSUtil.FromBase64String(flds[11]);
                m._clientTag = flds[12];
                var t = long.Parse(flds[13]);
                m._timestamp = DateTime.FromBinary(t);
                m._screenshotReqd = Boolean.Parse(flds[14]);
                m._clientTagExcept = flds[15];
                // Messages with only 16 fields predate the RequireResults fields and get the same
                // defaults as the parameterless constructor.
                if (flds.Length <= 16) // this is the old format
                {
                    m._takeScreenshot = RequireResults.OnErrorOnly;
                    m._exportHar = RequireResults.No;
                    m._logPerformance = RequireResults.Yes;
                }
                else // this is the new format
                {
                    m._takeScreenshot = (RequireResults)byte.Parse(flds[16]);
                    m._exportHar = (RequireResults)byte.Parse(flds[17]);
                    m._logPerformance = (RequireResults)byte.Parse(flds[18]);
                }
                return m;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    // Used by watchdog to handle multipart measurement request
    public class ImMeasurementMsgMultipart
    {
        // Unique client id for measurement request (used as primary key in DB)
        public Guid Unique { get; private set; }
        // The client tag
        public string Tag { get; private set; }
        // The sensor id
        public int SensorId { get; private set; }
        // True when all parts are collected
        public bool Ready
        {
            get
            {
                // Counts calls to Add, not distinct part numbers, so a duplicate part can make
                // this true while another slot is still null.
                return _receivedParts == _partCount;
            }
        }

        // Default constructor
        public ImMeasurementMsgMultipart(Guid unique, string tag, int sensorId, int partCount)
        {
            Unique = unique;
            Tag = tag;
            SensorId = sensorId;

            _partCount = partCount;
            _receivedParts = 0;
            _parts = new ImMeasurementMsg[_partCount];
        }

        // Collects given part
        public void Add(ImMeasurementMsg msg)
        {
            // The part number indexes the array directly; a _multipartId at or beyond the part
            // count given to the constructor throws IndexOutOfRangeException.
            _parts[msg._multipartId] = msg;
            ++_receivedParts;
        }

        // Synthesizes all parts into single message
        public ImMeasurementMsg Synthesize()
        {
            if (!Ready) return null;

            // Chunks are joined in part number order, so the rebuilt macro is correct whatever
            // order the parts arrived in.
            var macro = "";
            for (int i = 0; i < _partCount; ++i)
            {
                macro += _parts[i]._macro;
            }
            // All header fields are taken from part 0; the parts are expected to share them, since
            // ToStringMultipart writes the same header into each.
            var m0 = _parts[0];
            var m = new ImMeasurementMsg(
                m0._uniqueId,
                m0._serverTag,
                m0._sensorId,
                macro,
                m0._macroName,
                m0._timeout,
                m0._browser,
                m0._retriesLeft,
                m0._feedbackReqd,
                m0._userName,
                m0._clientTag,
                m0._screenshotReqd ? RequireResults.Yes : RequireResults.No,
                m0._clientTagExcept,
                m0._takeScreenshot,
                m0._exportHar,
                m0._logPerformance);
            m._timestamp = m0._timestamp;
            return m;
        }

        // Private parts
        private readonly int _partCount;
        private readonly ImMeasurementMsg[] _parts;
        private int _receivedParts;
    }
}
