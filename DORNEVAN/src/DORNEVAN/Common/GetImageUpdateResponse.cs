/*
 * Response to an image-update request, turned to and from XML with XmlSerializer. It holds a
 * status code, the images as a serialized zip string, the time of the last update, the account
 * name and a debug message. Unlike the request types, nothing is checked in either direction.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class GetImageUpdateResponse
    {
        public int processingSuccess;
        public string imagesAsSerializedZIP;
        public DateTime lastImageUpdate;
        public string accountName;
        public string debugMessage;
        /// <summary>
        /// Needed by XmlSerializer, which builds instances through a public parameterless
        /// constructor.
        /// </summary>
        public GetImageUpdateResponse()
        {
        }
        public GetImageUpdateResponse(int processingSuccess, string imagesAsSerializedZIP, DateTime lastImageUpdate, string accountName, string debugMessage)
        {
            this.processingSuccess = processingSuccess;
            this.imagesAsSerializedZIP = imagesAsSerializedZIP;
            this.lastImageUpdate = lastImageUpdate;
            this.accountName = accountName;
            this.debugMessage = debugMessage;
        }

        /// <summary>
        /// Deserializes into a temporary instance and copies each of the five fields; Deserialize
        /// throws if the string is not valid XML for this type.
        /// </summary>
        public GetImageUpdateResponse(string serializedGetImageUpdateResponse)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(GetImageUpdateResponse));
            GetImageUpdateResponse tempGetImageUpdateResponse = (GetImageUpdateResponse)deserializer.Deserialize(new StringReader(serializedGetImageUpdateResponse));
            this.processingSuccess = tempGetImageUpdateResponse.processingSuccess;
            this.imagesAsSerializedZIP = tempGetImageUpdateResponse.imagesAsSerializedZIP;
            this.lastImageUpdate = tempGetImageUpdateResponse.lastImageUpdate;
            this.accountName = tempGetImageUpdateResponse.accountName;
            this.debugMessage = tempGetImageUpdateResponse.debugMessage;
        }

        /// <summary>
        /// Writes all public fields, including the possibly large image string, into one XML
        /// string.
        /// </summary>
        public string Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(GetImageUpdateResponse));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            string resultTemp = sw.ToString();
            return resultTemp;
        }

    }


}
