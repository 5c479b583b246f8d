/*
 * Reply to an operation-status query: a status code, whether the measurement is in operation, and
 * debug text. Serialize and the string constructor convert it to and from XML with XmlSerializer
 * and perform no checks.
 */
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class GetOperationStatusResponse
    {
        public int processingSuccess;
        public bool measurementIsInOperation;
        public string debugInfo;
        /// <summary>
        /// Needed by XmlSerializer, which creates the object before filling its fields.
        /// </summary>
        public GetOperationStatusResponse()
        {
        }
        public GetOperationStatusResponse(int processingSuccess, bool measurementIsInOperation, string debugInfo)
        {
            this.processingSuccess = processingSuccess;
            this.measurementIsInOperation = measurementIsInOperation;
            this.debugInfo = debugInfo;
        }

        /// <summary>
        /// Deserializes into a temporary instance and copies the three fields; malformed XML makes
        /// Deserialize throw.
        /// </summary>
        public GetOperationStatusResponse(string serializedObject)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(GetOperationStatusResponse));
            GetOperationStatusResponse tempGetOperationStatusResponse = (GetOperationStatusResponse)deserializer.Deserialize(new StringReader(serializedObject));
            this.processingSuccess = tempGetOperationStatusResponse.processingSuccess;
            this.measurementIsInOperation = tempGetOperationStatusResponse.measurementIsInOperation;
            this.debugInfo = tempGetOperationStatusResponse.debugInfo;
        }

        public string Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(GetOperationStatusResponse));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            string resultTemp = sw.ToString();
            return resultTemp;
        }

    }

}
