/*
 * Sends plain text messages through the SMS web service proxy and reports success as a bool with
 * details as text. The constructor stores the credentials, and sendInUnicode selects the encoding
 * that later sendSMS calls on that instance pass to Send_Plain.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using dornevan.common.com.upsidewireless.secureapi;

namespace dornevan.common
{
    public class SmsHelper
    {
        public void sendInUnicode(bool unicode)
        {
            if (unicode)
                encoding = SmsEncoding.Sixteen;
            else
                encoding = SmsEncoding.Seven;
        }

        /// <summary>
        /// Seven stays in use until sendInUnicode(true) is called.
        /// </summary>
        private SmsEncoding encoding = SmsEncoding.Seven;

        /// <summary>
        /// These are static, so each new SmsHelper replaces the credentials used by every instance
        /// in the process.
        /// </summary>
        private static string ipipiAuthToken;
        private static string ipipiAuthSignature;

        public SmsHelper(string authToken, string authSignature)
        {
            ipipiAuthToken = authToken;
            ipipiAuthSignature = authSignature;
        }

        /// <summary>
        /// A new SMS proxy is made on each call. Returns true with "TrackingId: " plus the id when
        /// result.isOk is set, and false with the blocked reason when it is not. Exceptions from
        /// Send_Plain become false with their text in resultText.
        /// </summary>
        public bool sendSMS(string recipientNumber, string message, out string resultText)
        {
            SMS smsService = new SMS();

            try
            {
                SMSSendResult result = smsService.Send_Plain(ipipiAuthToken, ipipiAuthSignature, recipientNumber, message, encoding);

                if (result.isOk)
                {
                    resultText = "TrackingId: " + result.trackingId;
                    return true;
                }
                else
                {
                    resultText = "BlockedReason:" + result.BlockedReason;
                    return false;
                }
            }
            catch (SoapException e)
            {
                // e.Detail may be null for some faults; the fault message is used then.
                resultText = "SOAP Error: " + (e.Detail != null ? e.Detail.InnerText : e.Message);
                return false;
            }
            catch (Exception e)
            {
                resultText = "Exception: " + e.ToString();
                return false;
            }
        }

    }
}
