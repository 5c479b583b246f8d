/*
 * Carries a drone's result for one measurement: its token, the measurement's unique name, the
 * result data and optional serialized perf log, HAR file and screenshot. It converts all of this
 * to and from XML. The checking constructor requires token, name and result data, but Serialize
 * requires only name and result data. An instance with no token can therefore still be serialized
 * when it is built through the parameterless or XML constructor.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class SendResultRequest
    {
        public string droneAuthenticationToken;

        // measurementUniqueName
        public string measurementUniqueName;

        public ImResultMsg resultData;

        // PerfLog
        public string serializedPerfLog;

        // HAR File
        public string serializedHarFile;

        // Screenshot
        public string serializedScreenshot;

        public SendResultRequest()
        {
        }

        /// <summary>
        /// The three serialized attachments are not checked and may be null or empty, so a result
        /// can be sent without any of them.
        /// </summary>
        public SendResultRequest(string droneAuthenticationToken, string measurementUniqueName, ImResultMsg resultData, string serializedPerfLog, string serializedHarFile, string serializedScreenshot)
        {
            if (String.IsNullOrEmpty(droneAuthenticationToken) ||
                String.IsNullOrEmpty(measurementUniqueName) ||
                resultData == null)
            {
                throw new ArgumentException();
            }

            this.droneAuthenticationToken = droneAuthenticationToken;
            this.measurementUniqueName = measurementUniqueName;
            this.resultData = resultData;
            this.serializedPerfLog = serializedPerfLog;
            this.serializedHarFile = serializedHarFile;
            this.serializedScreenshot = serializedScreenshot;
        }

        /// <summary>
        /// Copies all six fields from a deserialized instance without checks. Malformed XML makes
        /// Deserialize throw InvalidOperationException.
        /// </summary>
        public SendResultRequest(string serializedResultRequest)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendResultRequest));
            SendResultRequest data = (SendResultRequest)xmlSerializer.Deserialize(new StringReader(serializedResultRequest));

            this.droneAuthenticationToken = data.droneAuthenticationToken;
            this.measurementUniqueName = data.measurementUniqueName;
            this.resultData = data.resultData;
            this.serializedPerfLog = data.serializedPerfLog;
            this.serializedHarFile = data.serializedHarFile;
            this.serializedScreenshot = data.serializedScreenshot;
        }

        /// <summary>
        /// Throws MissingFieldException when measurementUniqueName is null or empty or resultData
        /// is null. droneAuthenticationToken is not checked here.
        /// </summary>
        public string Serialize()
        {
            if (String.IsNullOrEmpty(measurementUniqueName) || resultData == null)
            {
                throw new MissingFieldException();
            }

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendResultRequest));
            StringWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, this);

            return writer.ToString();
        }
    }
}
