/*
 * Packages one measurement with the main server's authentication string, an unchecked drone
 * authentication string and the list of drone names allowed to take it, and converts the package
 * to and from XML. The same completeness rule is applied twice. The checking constructor throws
 * ArgumentException, and Serialize throws MissingFieldException, because instances built by the
 * parameterless or XML constructor skip the first check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class SendMeasurementRequest
    {
        public string mainServerAuthenticationString;

        public string droneAuthenticationString;

        public List<string> acceptableDroneNames;

        public ImMeasurementMsg measurement;

        public SendMeasurementRequest()
        {
        }

        /// <summary>
        /// droneAuthenticationString is not checked and may be null or empty. An empty
        /// acceptableDroneNames list passes; only null is refused. The list and the measurement are
        /// stored by reference as given.
        /// </summary>
        public SendMeasurementRequest(string mainServerAuthenticationString, string droneAuthenticationString, List<string> acceptableDroneNames, ImMeasurementMsg measurement)
        {
            if (String.IsNullOrEmpty(mainServerAuthenticationString) ||
                acceptableDroneNames == null ||
                measurement == null)
            {
                throw new ArgumentException();
            }

            this.mainServerAuthenticationString = mainServerAuthenticationString;
            this.droneAuthenticationString = droneAuthenticationString;
            this.acceptableDroneNames = acceptableDroneNames;
            this.measurement = measurement;
        }

        /// <summary>
        /// Does no validation, so XML without the required fields still loads, and only Serialize
        /// later rejects it.
        /// </summary>
        public SendMeasurementRequest(string serializedSendMeasurementRequest)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendMeasurementRequest));
            SendMeasurementRequest data = (SendMeasurementRequest)xmlSerializer.Deserialize(new StringReader(serializedSendMeasurementRequest));

            this.mainServerAuthenticationString = data.mainServerAuthenticationString;
            this.droneAuthenticationString = data.droneAuthenticationString;
            this.acceptableDroneNames = data.acceptableDroneNames;
            this.measurement = data.measurement;
        }

        public string Serialize()
        {
            if (String.IsNullOrEmpty(mainServerAuthenticationString) ||
                acceptableDroneNames == null ||
                measurement == null)
            {
                throw new MissingFieldException();
            }

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendMeasurementRequest));
            StringWriter writer = new StringWriter();
            // ImMeasurementMsg is written as a nested element, so that type must itself be usable
            // by XmlSerializer.
            xmlSerializer.Serialize(writer, this);

            return writer.ToString();
        }
    }
}
