/*
 * Carries an authorization token and a drone name to and from XML text. The two-argument
 * constructor and Serialize both reject a null or empty field. The string constructor fills the
 * object from XML without checking, so a request read with a blank field throws only when it is
 * serialized again.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    // Request type class for GetMeasurementRequest object
    public class GetMeasurementRequest
    {
        public String authorizationToken;
        public String droneName;

        // Default constructor with XML serialize/deserialize support
        public GetMeasurementRequest() { }

        // Constructor with defined authorization token and drone name
        public GetMeasurementRequest(
            String authorizationToken,
            String droneName)
        {
            // Both values are required; if either is missing, ArgumentException is thrown before
            // any field is set.
            if (String.IsNullOrEmpty(authorizationToken) ||
                String.IsNullOrEmpty(droneName))
            {
                throw new System.ArgumentException();
            }

            this.authorizationToken = authorizationToken;
            this.droneName = droneName;
        }

        // Deserializes current object from string
        public GetMeasurementRequest(String serializedMeasurementRequest)
        {
            var typeOfObj = typeof(GetMeasurementRequest);
            var serializer = new XmlSerializer(typeOfObj);
            var reader = new System.IO.StringReader(serializedMeasurementRequest);
            // A constructor cannot replace itself, so XmlSerializer builds a temporary instance
            // whose fields are copied over; malformed XML throws here.
            var deserialized = (GetMeasurementRequest)serializer.Deserialize(reader);

            authorizationToken = deserialized.authorizationToken;
            droneName = deserialized.droneName;
        }

        // Serializes current object and returns as string
        public String Serialize()
        {
            // Guards the output, e.g. an object made by the parameterless constructor still has
            // null fields and throws MissingFieldException here.
            if (String.IsNullOrEmpty(authorizationToken) ||
                String.IsNullOrEmpty(droneName))
            {
                throw new System.MissingFieldException();
            }

            var typeOfObj = typeof(GetMeasurementRequest);
            var serializer = new XmlSerializer(typeOfObj);
            var writer = new System.IO.StringWriter();
            serializer.Serialize(writer, this);
            var serialized = writer.ToString();
            return serialized;
        }
    }
}
