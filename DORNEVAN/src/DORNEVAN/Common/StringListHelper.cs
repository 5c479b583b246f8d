/*
 * Converts a List<string> to XML and back with XmlSerializer, whose root element for this type is
 * ArrayOfString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace dornevan.common
{
    public class StringListHelper
    {
        public List<string> Deserialize(string serializedStringList)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<string>));
            List<string> stringList = (List<string>)xmlSerializer.Deserialize(new StringReader(serializedStringList));

            return stringList;
        }

        /// <summary>
        /// Null throws ArgumentException. An empty list gives an empty root element, which
        /// deserializes back to an empty list.
        /// </summary>
        public string Serialize(List<string> stringList)
        {
            if (stringList == null)
            {
                throw new ArgumentException();
            }

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<string>));
            StringWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, stringList);

            return writer.ToString();
        }
    }
}
