/*
 * Answers a result request with an integer processingSuccess and a debugMessage, and converts
 * itself to and from XML with XmlSerializer over the public fields.
 */
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class SendResultResponse
    {
        public int processingSuccess;
        public string debugMessage;

        public SendResultResponse()
        {
        }

        /// <summary>
        /// The first argument is stored as processingSuccess; no other field takes it.
        /// </summary>
        public SendResultResponse(int authSuccess, string debugMessage)
        {
            this.processingSuccess = authSuccess;
            this.debugMessage = debugMessage;
        }

        /// <summary>
        /// Missing elements leave 0 and null, and malformed XML throws InvalidOperationException.
        /// </summary>
        public SendResultResponse(string serializedResultResponse)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendResultResponse));
            SendResultResponse data = (SendResultResponse)xmlSerializer.Deserialize(new StringReader(serializedResultResponse));

            this.processingSuccess = data.processingSuccess;
            this.debugMessage = data.debugMessage;
        }

        public string Serialize()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendResultResponse));
            StringWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, this);
            string returnString = writer.ToString();

            return returnString;
        }
    }
}
