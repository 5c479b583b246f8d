/*
 * Carries the two values needed to ask for the state of one measurement, and converts itself to
 * and from XML with XmlSerializer. XmlSerializer reads and writes the public fields and calls the
 * parameterless constructor, so renaming a field changes the XML element names.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class GetOperationStatusRequest
    {
        public string serverAuthenticationString;

        public string measurementUniqueId;

        public GetOperationStatusRequest()
        {
        }

        /// <summary>
        /// Both values must be non-empty. A null or "" in either one throws ArgumentException
        /// before any field is set.
        /// </summary>
        public GetOperationStatusRequest(string serverAuthenticationString, string measurementUniqueId)
        {
            if (String.IsNullOrEmpty(serverAuthenticationString) ||
                String.IsNullOrEmpty(measurementUniqueId))
            {
                throw new ArgumentException();
            }

            this.serverAuthenticationString = serverAuthenticationString;
            this.measurementUniqueId = measurementUniqueId;
        }

        /// <summary>
        /// Deserializes into a temporary instance and copies its two fields across, so the values
        /// are not checked here. Malformed XML makes Deserialize throw InvalidOperationException.
        /// </summary>
        public GetOperationStatusRequest(string serializedRequest)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(GetOperationStatusRequest));
            GetOperationStatusRequest data = (GetOperationStatusRequest)xmlSerializer.Deserialize(new StringReader(serializedRequest));

            this.serverAuthenticationString = data.serverAuthenticationString;
            this.measurementUniqueId = data.measurementUniqueId;
        }

        public string Serialize()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(GetOperationStatusRequest));
            StringWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, this);

            return writer.ToString();
        }
    }
}
