/*
 * Holds two authentication strings, one for the main server and one for the drone, and converts
 * them to and from XML. The two-argument constructor and Serialize both refuse null or empty
 * strings, while the string constructor accepts whatever the XML document holds.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    // Request type class for SendImageUpdate object
    public class SendImageUpdateRequest
    {
        public String mainServerAuthenticationString;
        public String droneAuthenticationString;

        // Default constructor with XML serialize/deserialize support
        public SendImageUpdateRequest() { }

        // Constructor with defined authentication strings
        public SendImageUpdateRequest(
            String mainServerAuthenticationString,
            String droneAuthenticationString)
        {
            // Validation comes before assignment, so ArgumentException is thrown before either
            // field is set.
            if (String.IsNullOrEmpty(mainServerAuthenticationString) ||
                String.IsNullOrEmpty(droneAuthenticationString))
            {
                throw new System.ArgumentException();
            }

            this.mainServerAuthenticationString = mainServerAuthenticationString;
            this.droneAuthenticationString = droneAuthenticationString;
        }

        // Deserializes current object from string
        public SendImageUpdateRequest(String serializedSendImageUpdateRequest)
        {
            var typeOfObj = typeof(SendImageUpdateRequest);
            var serializer = new XmlSerializer(typeOfObj);
            var reader = new System.IO.StringReader(serializedSendImageUpdateRequest);
            // Deserializing yields a separate instance whose two fields are copied here; an
            // element absent from the XML leaves its field null.
            var deserialized = (SendImageUpdateRequest)serializer.Deserialize(reader);

            mainServerAuthenticationString = deserialized.mainServerAuthenticationString;
            droneAuthenticationString = deserialized.droneAuthenticationString;
        }

        // Serializes current object and returns as string
        public String Serialize()
        {
            // Re-checks the fields because objects from the parameterless or string constructor
            // may still hold null or empty values, e.g. XML missing droneAuthenticationString.
            if (String.IsNullOrEmpty(mainServerAuthenticationString) ||
                String.IsNullOrEmpty(droneAuthenticationString))
            {
                throw new System.MissingFieldException();
            }

            var typeOfObj = typeof(SendImageUpdateRequest);
            var serializer = new XmlSerializer(typeOfObj);
            var writer = new System.IO.StringWriter();
            serializer.Serialize(writer, this);
            return writer.ToString();
        }
    }
}
