/*
 * Returns the result of handling a measurement request as an integer processingSuccess and a
 * debugMessage, converted to and from XML with XmlSerializer over the public fields. Nothing
 * limits processingSuccess to particular values.
 */
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class SendMeasurementResponse
    {
        public int processingSuccess;
        public string debugMessage;

        public SendMeasurementResponse()
        {
        }

        public SendMeasurementResponse(int processingSuccess, string debugMessage)
        {
            this.processingSuccess = processingSuccess;
            this.debugMessage = debugMessage;
        }

        /// <summary>
        /// Parses XML such as that produced by Serialize. Missing elements leave 0 and null, and
        /// malformed XML throws InvalidOperationException.
        /// </summary>
        public SendMeasurementResponse(string serializedSendMeasurementResponse)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendMeasurementResponse));
            SendMeasurementResponse data = (SendMeasurementResponse)xmlSerializer.Deserialize(new StringReader(serializedSendMeasurementResponse));

            this.processingSuccess = data.processingSuccess;
            this.debugMessage = data.debugMessage;
        }

        public string Serialize()
        {
            // StringWriter reports UTF-16, so the XML declaration names utf-16 even though the
            // result is held as a .NET string.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendMeasurementResponse));
            StringWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, this);
            string returnString = writer.ToString();

            return returnString;
        }
    }
}
