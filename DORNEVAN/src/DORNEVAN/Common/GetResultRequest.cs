/*
 * Request for the result of one measurement, identified by its unique id and authenticated by a
 * string, sent as XML. The field constructor and Serialize both reject a null or empty
 * authentication string. The XML constructor reads a request without that check.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class GetResultRequest
    {
        /// <summary>
        /// The string used to authenticate the request in the web service.
        /// </summary>
        public string mainServerAuthenticationString;


        /// <summary>
        /// The measurement unique id on the image analysis server.
        /// </summary>
        public string measurementUniqueId;


        /// <summary>
        /// Needed by XmlSerializer; it leaves both fields null.
        /// </summary>
        public GetResultRequest()
        {
        }
        /// <summary>
        /// Only the authentication string is checked; a null or empty measurement id is stored as
        /// given.
        /// </summary>
        public GetResultRequest(string mainServerAuthenticationString, string measurementUniqueId)
        {
            if (string.IsNullOrEmpty(mainServerAuthenticationString))
            {
                throw new System.ArgumentException();
            }
            this.mainServerAuthenticationString = mainServerAuthenticationString;
            this.measurementUniqueId = measurementUniqueId;
        }

        /// <summary>
        /// Copies both fields from a temporary deserialized instance; the authentication string may
        /// come back empty.
        /// </summary>
        public GetResultRequest(string serializedGetResultsRequest)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(GetResultRequest));
            GetResultRequest tempGetResultRequest = (GetResultRequest)deserializer.Deserialize(new StringReader(serializedGetResultsRequest));
            this.mainServerAuthenticationString = tempGetResultRequest.mainServerAuthenticationString;
            this.measurementUniqueId = tempGetResultRequest.measurementUniqueId;

        }
        /// <summary>
        /// Throws MissingFieldException before any XML is written if the authentication string is
        /// null or empty.
        /// </summary>
        public string Serialize()
        {
            if (string.IsNullOrEmpty(mainServerAuthenticationString))
            {
                throw new MissingFieldException();
            }
            XmlSerializer serializer = new XmlSerializer(typeof(GetResultRequest));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            return sw.ToString();
        }
    }
}
