/*
 * Holds queue name constants and converts text to and from Base64, with UTF-8 as the byte form.
 */
using System;
using System.Text;

namespace dornevan.common
{
    public class SQSUtil
    {
        public const string MEASUREMENTS_QUEUE_WORLD = "im2WORLDMeasurements";
        public const string MEASUREMENTS_QUEUE_US = "im2USMeasurements";
        public const string MEASUREMENTS_QUEUE_EU = "im2EUMeasurements";
        public const string MEASUREMENTS_QUEUE_AP = "im2APMeasurements";
        public const string RESULTS_QUEUE = "im2Results";
        public const string MEASUREMENTS_QUEUE_TEST = "im2TestMeasurements";
        public const string RESULTS_QUEUE_TEST = "im2TestResults";

        /// <summary>
        /// Example: "hi" becomes the bytes 0x68 0x69 and then "aGk=".
        /// </summary>
        public static string ToBase64String(string s)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteData = encoding.GetBytes(s);
            return Convert.ToBase64String(byteData);
        }

        /// <summary>
        /// Reverses ToBase64String, so "aGk=" gives the bytes 0x68 0x69 and then "hi". The char
        /// count is measured first so the array is exactly the decoded length. Input that is not
        /// valid Base64 makes Convert.FromBase64String throw FormatException.
        /// </summary>
        public static string FromBase64String(string s)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Decoder decoder = encoding.GetDecoder();
            byte[] todecode_byte = Convert.FromBase64String(s);
            int charCount = decoder.GetCharCount(todecode_byte, 0, todecode_byte.Length);
            char[] decoded_char = new char[charCount];
            decoder.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
            string result = new String(decoded_char);
            return result;
        }
    }
}
