/*
 * Reply carrying one measurement result, a status code and a debug message, converted to and from
 * XML with XmlSerializer. XmlSerializer also maps the ImResultMsg field, so that type must be
 * XML-serializable too.
 */
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class GetResultResponse
    {
        /// <summary>
        /// 0 is OK; Negative is error. 
        /// </summary>
        public int processingSuccess;
        public ImResultMsg result;
        public string debugMessage;
        public GetResultResponse()
        {
        }
        /// <summary>
        /// Stores the values as given; result may be null, for example when the status code is an
        /// error.
        /// </summary>
        public GetResultResponse(int processingSuccess, ImResultMsg result, string debugMessage)
        {
            this.processingSuccess = processingSuccess;
            this.result = result;
            this.debugMessage = debugMessage;
        }
        
        /// <summary>
        /// Deserializes into a temporary instance and copies the three fields, including the nested
        /// result object.
        /// </summary>
        public GetResultResponse(string serializedGetResultResponse)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(GetResultResponse));
            GetResultResponse tempGetResultResponse = (GetResultResponse)deserializer.Deserialize(new StringReader(serializedGetResultResponse));
            this.processingSuccess = tempGetResultResponse.processingSuccess;
            this.result = tempGetResultResponse.result;
            this.debugMessage = tempGetResultResponse.debugMessage;
        }
        public string Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(GetResultResponse));
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, this);
            string resultTemp = sw.ToString();            
            return resultTemp;
        }

    }

}
