/*
 * Wraps a status integer, an ImMeasurementMsg payload and a debug text for XML transport. Unlike
 * the request types, no field is checked either on construction or on serialization.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    // Response type class for GetMeasurementResponse object
    public class GetMeasurementResponse
    {
        public Int32 processingSuccess;
        /// <summary>
        /// The nested message is written as a child XML element by the same XmlSerializer, so its
        /// public fields must stay serializable for this type to serialize.
        /// </summary>
        public ImMeasurementMsg measurementData;
        public String debugMessage;

        // Default constructor with XML serialize/deserialize support
        public GetMeasurementResponse() { }

        // Constructor with specified values
        public GetMeasurementResponse(
            int processingSuccess,
            ImMeasurementMsg measurementData,
            String debugMessage)
        {
            this.processingSuccess = processingSuccess;
            this.measurementData = measurementData;
            this.debugMessage = debugMessage;
        }

        // Deserializes current object from string
        public GetMeasurementResponse(string serializedMeasurementResponse)
        {
            var typeOfObj = typeof(GetMeasurementResponse);
            var serializer = new XmlSerializer(typeOfObj);
            var reader = new System.IO.StringReader(serializedMeasurementResponse);
            // Malformed XML throws InvalidOperationException here; the temporary instance's
            // fields, including the nested message reference, are then copied onto this object.
            var deserialized = (GetMeasurementResponse)serializer.Deserialize(reader);

            this.processingSuccess = deserialized.processingSuccess;
            this.measurementData = deserialized.measurementData;
            this.debugMessage = deserialized.debugMessage;
        }

        // Serializes current object and returns as string
        public String Serialize()
        {
            var typeOfObj = typeof(GetMeasurementResponse);
            var serializer = new XmlSerializer(typeOfObj);
            var writer = new System.IO.StringWriter();
            serializer.Serialize(writer, this);
            return writer.ToString();
        }
    }
}
