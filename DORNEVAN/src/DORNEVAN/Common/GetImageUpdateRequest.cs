/*
 * Request for image updates, sent to the web service as XML. It can be built empty for
 * XmlSerializer, from field values (where the authentication string is checked), or from an XML
 * string. The XML constructor deserializes into a temporary instance and copies its fields over.
 * Serialize will not produce XML without an authentication string.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class GetImageUpdateRequest
    {
        /// <summary>
        /// The string used to authenticate the request in the web service.
        /// </summary>
        public string droneAuthenticationString;
        /// <summary>
        /// UTC time of the last received update.
        /// </summary>
        public DateTime lastUpdateReceived;
        /// <summary>
        /// The version of the SQS runner.
        /// </summary>
        public Version sqsRunnerVersion;
        /// <summary>
        /// Not checked by any constructor; it may be null.
        /// </summary>
        public string iDroneName;
        public GetImageUpdateRequest()
        {
        }
        /// <summary>
        /// Throws ArgumentException when the authentication string is null or empty; the other
        /// values are stored without checks.
        /// </summary>
        public GetImageUpdateRequest(string droneAuthenticationString, DateTime lastReceivedUpdate, Version sqsRunnerVersion, string iDroneName)
        {
            if (string.IsNullOrEmpty(droneAuthenticationString))
            {
                throw new System.ArgumentException();
            }
            this.droneAuthenticationString = droneAuthenticationString;
            this.lastUpdateReceived = lastReceivedUpdate;
            this.sqsRunnerVersion = sqsRunnerVersion;
            this.iDroneName = iDroneName;
        }

        /// <summary>
        /// No check is made on the authentication string here, so a request read from XML can hold
        /// an empty one; malformed XML makes Deserialize throw.
        /// </summary>
        public GetImageUpdateRequest(string serializedGetImageUpdateRequest)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(GetImageUpdateRequest));
            GetImageUpdateRequest tempGetImageUpdateRequest = (GetImageUpdateRequest)deserializer.Deserialize(new StringReader(serializedGetImageUpdateRequest));
            this.droneAuthenticationString = tempGetImageUpdateRequest.droneAuthenticationString;
            this.lastUpdateReceived = tempGetImageUpdateRequest.lastUpdateReceived;
            this.sqsRunnerVersion = tempGetImageUpdateRequest.sqsRunnerVersion;
            this.iDroneName = tempGetImageUpdateRequest.iDroneName;
        }
        /// <summary>
        /// Throws MissingFieldException on a null or empty authentication string, so only requests
        /// that passed the field check in the constructor, or were set by hand, can be sent.
        /// </summary>
        public string Serialize()
        {
            if (string.IsNullOrEmpty(droneAuthenticationString))
            {
                throw new MissingFieldException();
            }
            XmlSerializer serializer = new XmlSerializer(typeof(GetImageUpdateRequest));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            return sw.ToString();
        }
    }
}
