/*
 * Masks password values in macro lines for display, logs start and stop, and stores notification
 * rows in a MESSAGES table through a configured SQL Server connection. HidePassword is static and
 * uses no instance state, and Notify opens a fresh connection on each call.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using log4net;

namespace dornevan.common
{
    // Message Notifier 
    public class MessageNotifier
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MessageNotifier));

        /// <summary>
        /// Searches an upper-cased copy so matching ignores case, but cuts the original string at
        /// the same positions. Only the first occurrence of each of the two markers is handled,
        /// masking from just after the marker up to the next space or the end of the line. For
        /// example, TYPE=INPUT:PASSWORD CONTENT=abc FORM=x becomes TYPE=INPUT:PASSWORD
        /// CONTENT=********** FORM=x.
        /// </summary>
        public static string HidePassword(string macroline)
        {
            // Hide any secret passwords from output
            if (macroline.ToUpper().Contains("TYPE=INPUT:PASSWORD"))
            {
                string val = " CONTENT=";
                int ind = macroline.ToUpper().IndexOf(val) + val.Length;

                // When the marker is absent, IndexOf gives -1 and ind becomes val.Length minus
                // one, so the test fails; a marker found at position zero also fails it.
                if (ind > val.Length)
                {
                    int ind2 = macroline.ToUpper().IndexOf(" ", ind);

                    if (ind2 > ind)
                    {
                        // Replace swaps every occurrence of the value text in the line, not only
                        // the one after the marker.
                        macroline = macroline.Replace(macroline.Substring(ind, ind2 - ind), "**********");
                    }
                    else if (ind2 < 0 && ind < macroline.Length)
                    {
                        macroline = macroline.Replace(macroline.Substring(ind), "**********");
                    }
                }
            }

            if (macroline.ToUpper().Contains("PASSWORD="))
            {
                string val = "PASSWORD=";
                int ind = macroline.ToUpper().IndexOf(val) + val.Length;

                if (ind > val.Length)
                {
                    int ind2 = macroline.ToUpper().IndexOf(" ", ind);

                    if (ind2 > ind)
                    {
                        macroline = macroline.Replace(macroline.Substring(ind, ind2 - ind), "**********");
                    }
                    else if (ind2 < 0 && ind < macroline.Length)
                    {
                        macroline = macroline.Replace(macroline.Substring(ind), "**********");
                    }
                }
            }

            return macroline;
        }

        // Default constructor
        public MessageNotifier()
        {
        }

        // Starts Message Notifier
        public void Start()
        {
            Log.Info("MessageNotifier.Start: start");
        }

        // Stops Message Notifier
        public void Stop()
        {
            Log.Info("MessageNotifier.Start: stop");
        }

        // Stores a notification message in the database
        public void Notify(int profileId, string sensor, string status, string from, string to, string subject)
        {

            // Caps the subject at 128 characters, e.g. a 200-character subject keeps its first
            // 128.
            if (subject.Length >= 128)
            {
                subject = subject.Substring(0, 128);
            }

            // The using block closes the connection after the insert. A missing defaultConnection
            // entry makes the indexer return null, and reading ConnectionString then throws
            // NullReferenceException.
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["defaultConnection"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("INSERT INTO MESSAGES (ID_Profile, EmailFrom, EmailTo, EmailSubject, Sensor, Status) VALUES (@ID_Profile, @EmailFrom, @EmailTo, @EmailSubject, @Sensor, @Status)", conn);
                cmd.Parameters.AddWithValue("@ID_Profile", profileId);
                cmd.Parameters.AddWithValue("@EmailFrom", from);
                cmd.Parameters.AddWithValue("@EmailTo", to);
                cmd.Parameters.AddWithValue("@EmailSubject", subject);
                cmd.Parameters.AddWithValue("@Sensor", sensor);
                cmd.Parameters.AddWithValue("@Status", status);

                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
