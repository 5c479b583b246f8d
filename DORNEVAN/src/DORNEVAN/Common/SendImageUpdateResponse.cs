/*
 * Reports the outcome of an image update as an integer processingSuccess and a debugMessage, and
 * round-trips through XML with XmlSerializer using the public fields. Nothing here limits
 * processingSuccess to particular values.
 */
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class SendImageUpdateResponse
    {
        public int processingSuccess;
        public string debugMessage;

        public SendImageUpdateResponse()
        {
        }

        public SendImageUpdateResponse(int processingSuccess, string debugMessage)
        {
            this.processingSuccess = processingSuccess;
            this.debugMessage = debugMessage;
        }

        /// <summary>
        /// Copies the fields from a deserialized instance. Missing elements leave 0 and null, and
        /// malformed XML makes Deserialize throw InvalidOperationException.
        /// </summary>
        public SendImageUpdateResponse(string serializedSendImageUpdateResponse)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendImageUpdateResponse));
            SendImageUpdateResponse data = (SendImageUpdateResponse) xmlSerializer.Deserialize(new StringReader(serializedSendImageUpdateResponse));

            this.processingSuccess = data.processingSuccess;
            this.debugMessage = data.debugMessage;
        }

        public string Serialize()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendImageUpdateResponse));
            StringWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, this);
            string returnString = writer.ToString();

            return returnString;
        }
    }
}
