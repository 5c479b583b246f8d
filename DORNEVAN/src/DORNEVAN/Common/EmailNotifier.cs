/*
 * Sends notification emails over SMTP, either at once on the caller's thread or through a queue
 * drained by one background sender thread. ScheduleEmail turns a comma-separated recipient list
 * into one queued item per address, and AddToScheduledEmails appends each item under a lock,
 * starting the sender thread on the first enqueue. SendEmails polls the head of the list every 100
 * ms, picks the SMTP server, credentials and sender address by the item's mail-settings choice,
 * and on success removes the item and calls NotiferManager.MessageNotifier.Notify. A failed item
 * goes to the back of the list and is retried a limited number of times before it is dropped with
 * an error log. Start resets the stop flag and the thread reference and logs the settings without
 * the password; Stop ends the thread and clears the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;

namespace dornevan.common
{
    public class EmailNotifier
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(EmailNotifier));

        /// <summary>
        /// Background thread that drains the queue; null means no sender is running, and the next
        /// enqueue starts a new one.
        /// </summary>
        private Thread _threadEmailSender;
        /// <summary>
        /// Pending emails in send order; the item at index 0 is always the next one SendEmails
        /// tries.
        /// </summary>
        private readonly List<ScheduledEmail> _scheduledEmails = new List<ScheduledEmail>();
        /// <summary>
        /// Guards additions and removals on the queue and the lazy creation of the sender thread.
        /// </summary>
        private readonly object _lockScheduledEmails = new object();
        /// <summary>
        /// Read by the sender loop at the start of each pass; setting it ends the loop after the
        /// current pass.
        /// </summary>
        private bool _stop;
        private AlertingSettings _settings;


        /// <summary>
        /// Starts from AlertingSettings.Default; callers can replace it through Settings before
        /// sending or scheduling.
        /// </summary>
        public EmailNotifier()
        {
            this.Settings = AlertingSettings.Default;
        }

        /// <summary>
        /// Appends the email and, inside the same lock, starts the sender thread only if none
        /// exists, so concurrent callers cannot start two senders.
        /// </summary>
        private void AddToScheduledEmails(ScheduledEmail email)
        {
            lock (this._lockScheduledEmails)
            {
                this._scheduledEmails.Add(email);
                if (this._threadEmailSender != null)
                    return;
                this._threadEmailSender = new Thread(new ThreadStart(this.SendEmails));
                // A background thread does not keep the process alive on exit, so queued mail can
                // be lost at shutdown.
                this._threadEmailSender.IsBackground = true;
                this._threadEmailSender.Start();
            }
        }

        public AlertingSettings Settings
        {
            get
            {
                return this._settings;
            }
            set
            {
                this._settings = value;
            }
        }

        /// <summary>
        /// Does not start the sender itself; it clears the stop flag and the thread reference so
        /// that the next ScheduleEmail starts a fresh sender thread.
        /// </summary>
        public void Start()
        {
            this._stop = false;
            this._threadEmailSender = null;
            EmailNotifier.Log.Info((object)("EmailNotifier.Start: Host=" + this.Settings.SmtpHost));
            EmailNotifier.Log.Info((object)("EmailNotifier.Start: Port=" + (object)this.Settings.SmtpPort));
            EmailNotifier.Log.Info((object)("EmailNotifier.Start: FromEmail=" + this.Settings.EmailFrom));
            EmailNotifier.Log.Info((object)("EmailNotifier.Start: SmtpUsername=" + this.Settings.EmailUsername));
            // The password is never logged: only "<empty>" or "<hidden>" is written.
            EmailNotifier.Log.Info((object)("EmailNotifier.Start: SmtpPassword=" + (string.IsNullOrEmpty(this.Settings.EmailPassword) ? "<empty>" : "<hidden>")));
            EmailNotifier.Log.Info((object)("EmailNotifier.Start: SmtpSsl=" + (object)this.Settings.SmtpIsSsl));
        }

        /// <summary>
        /// Sets the stop flag, waits 500 ms so the loop (which sleeps 100 ms per pass) can notice
        /// it, then ends the thread and discards every email still queued.
        /// </summary>
        public void Stop()
        {
            this._stop = true;
            Thread.Sleep(500);
            Thread threadEmailSender = this._threadEmailSender;
            this._threadEmailSender = (Thread)null;
            if (threadEmailSender != null)
            {
                try
                {
                    threadEmailSender.Abort();
                }
                catch (PlatformNotSupportedException)
                {
                    // Where aborting is not available, the stop flag already set ends the sender
                    // loop after its current pass.
                    threadEmailSender.Join();
                }
            }
            this._scheduledEmails.Clear();
        }

        /// <summary>
        /// Returns the head without removing it; an item leaves the list only after a successful
        /// send or after its last retry fails. Returns null when the list is empty.
        /// </summary>
        private ScheduledEmail GetScheduledEmail()
        {
            return this._scheduledEmails.Count <= 0 ? (ScheduledEmail)null : this._scheduledEmails[0];
        }

        /// <summary>
        /// Removes the given instance by reference; an item that is not in the list is left alone.
        /// </summary>
        private void RemoveScheduledEmail(ScheduledEmail se)
        {
            lock (this._lockScheduledEmails)
            {
                if (this._scheduledEmails.Count <= 0)
                    return;
                this._scheduledEmails.Remove(se);
            }
        }

        /// <summary>
        /// Same as the static overload, but uses this instance's current Settings.
        /// </summary>
        public bool SendEmailNow(string to, string subject, string body, bool isHtml)
        {
            return EmailNotifier.SendEmailNow(to, subject, body, isHtml, this.Settings);
        }

        /// <summary>
        /// Sends synchronously, opening a new SmtpClient for each comma-separated address with the
        /// given settings. A failure is logged for that address only and the remaining addresses
        /// are still tried; the method returns true in every case.
        /// </summary>
        public static bool SendEmailNow(string to, string subject, string body, bool isHtml, AlertingSettings alertingSettings)
        {
            EmailNotifier.Log.Info((object)("EmailNotifier.SendEmailNow: to=" + to + " subj=" + subject + " body: <skipped>"));
            foreach (string str in to.Split(','))
            {
                try
                {
                    MailMessage message = new MailMessage(alertingSettings.EmailFrom, str, subject, body);
                    message.IsBodyHtml = isHtml;
                    SmtpClient client = new SmtpClient(alertingSettings.SmtpHost, alertingSettings.SmtpPort);
                    System.Net.NetworkCredential crd = new NetworkCredential(alertingSettings.EmailUsername, alertingSettings.EmailPassword);
                    client.Credentials = crd;
                    client.EnableSsl = alertingSettings.SmtpIsSsl;
                    client.Send(message);
                    log4net.ILog log = EmailNotifier.Log;
                    object[] objArray1 = new object[6];
                    objArray1[0] = (object)"Email sent to ";
                    objArray1[1] = (object)str;
                    objArray1[2] = (object)" Subject: ";
                    objArray1[3] = (object)subject;
                    objArray1[4] = (object)" Status: ";
                    objArray1[5] = (object)StatusMessageType.OK;
                    string message1 = string.Concat(objArray1);
                    log.Info((object)message1);
                }
                catch (Exception ex)
                {
                    log4net.ILog log = EmailNotifier.Log;
                    object[] objArray1 = new object[6];
                    objArray1[0] = "Can't sent to ";
                    objArray1[1] = str;
                    objArray1[2] = " Subject: ";
                    objArray1[3] = subject;
                    objArray1[4] = " Error: ";
                    objArray1[5] = ex;
                    String exMessage = String.Concat(objArray1);
                    log.Error((object)exMessage);
                }
            }
            return true;
        }

        /// <summary>
        /// Sender loop: one attempt per pass on the head item, then a 100 ms pause, until the stop
        /// flag is set.
        /// </summary>
        private void SendEmails()
        {
            while (!this._stop)
            {
                ScheduledEmail scheduledEmail = this.GetScheduledEmail();

                if (scheduledEmail != null)
                {

                    try
                    {
                        // The sender starts as the item's From, which ScheduleEmail took from
                        // Settings.EmailFrom when the email was queued.
                        MailMessage message = new MailMessage(scheduledEmail.From, scheduledEmail.To, scheduledEmail.Subject, scheduledEmail.Body);
                        message.IsBodyHtml = scheduledEmail.IsHtml;
                        // Default server and credentials are read from Settings at send time, not
                        // at scheduling time, so a settings change affects queued mail.
                        string smtpHost = this.Settings.SmtpHost;
                        int smtpPort = this.Settings.SmtpPort;
                        string emailUsername = this.Settings.EmailUsername;
                        string emailPassword = this.Settings.EmailPassword;
                        bool smtpIsSsl = this.Settings.SmtpIsSsl;

                        // The UP and DOWN choices change only the sender address; server and
                        // credentials stay the defaults.
                        if (scheduledEmail.UseMailSettings == ScheduledEmail.ReportMailSettings.useNewAlertsEmailSettingsUP)
                        {
                            
                            message.From = new MailAddress(this.Settings.EmailUsername_NewUP);
                        }
                        if (scheduledEmail.UseMailSettings == ScheduledEmail.ReportMailSettings.useNewAlertsEmailSettingsDOWN)
                        {

                            message.From = new MailAddress(this.Settings.EmailUsername_NewDOWN);
                        }
                        // The GMail choice swaps every SMTP setting and also sends from the GMail
                        // username.
                        if (scheduledEmail.UseMailSettings == ScheduledEmail.ReportMailSettings.useGmail)
                        {
                            smtpHost = this.Settings.SmtpHost_GMail;
                            smtpPort = this.Settings.SmtpPort_GMail;
                            emailUsername = this.Settings.EmailUsername_GMail;
                            emailPassword = this.Settings.EmailPassword_GMail;
                            smtpIsSsl = this.Settings.SmtpIsSsl_GMail;
                            message.From = new MailAddress(emailUsername);
                        }
                        SmtpClient client = new SmtpClient(smtpHost, smtpPort)
                        {
                            EnableSsl = smtpIsSsl
                        };
                        // Forces network delivery and turns off default credentials so the
                        // NetworkCredential built below is the one used.
                        client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                        client.UseDefaultCredentials = false;
                        System.Net.NetworkCredential crd = new NetworkCredential(emailUsername, emailPassword);
                        client.Credentials = crd;

                        client.Send(message);
                        // The item is removed before Notify is called.
                        this.RemoveScheduledEmail(scheduledEmail);
                        NotiferManager.MessageNotifier.Notify(scheduledEmail.ProfileId, scheduledEmail.Sensor, scheduledEmail.Status, scheduledEmail.From, scheduledEmail.To, scheduledEmail.Subject);
                        log4net.ILog log = EmailNotifier.Log;
                        object[] objArray1 = new object[6];
                        objArray1[0] = (object)"Email sent to ";
                        objArray1[1] = (object)scheduledEmail.To;
                        objArray1[2] = (object)" Subject: ";
                        objArray1[3] = (object)scheduledEmail.Subject;
                        objArray1[4] = (object)" Status: ";
                        objArray1[5] = (object)StatusMessageType.OK;
                        string message1 = string.Concat(objArray1);
                        log.Info((object)message1);
                    }
                    catch (Exception ex)
                    {
                        // With Retries starting at 0, failures one to three re-queue the item and
                        // the fourth drops it, so an email gets at most four attempts.
                        ++scheduledEmail.Retries;
                        if (scheduledEmail.Retries <= 3)
                        {
                            // Removing and re-adding moves the failed item to the tail so other
                            // emails get a turn; the sender thread already exists, so no second
                            // thread starts.
                            this.RemoveScheduledEmail(scheduledEmail);
                            this.AddToScheduledEmails(scheduledEmail);
                        }
                        else
                        {
                            this.RemoveScheduledEmail(scheduledEmail);
                            log4net.ILog log = EmailNotifier.Log;
                            object[] objArray1 = new object[4];
                            objArray1[0] = (object)"Could not send email: ";
                            objArray1[1] = (object)scheduledEmail;
                            objArray1[2] = (object)" due to the error: ";
                            objArray1[3] = (object)ex;
                            string message = string.Concat(objArray1);
                            log.Error((object)message);
                        }
                    }
                }
                // The pause happens on every pass, including when the queue is empty, so an idle
                // sender polls ten times a second.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Uses the default mail settings (useDefault).
        /// </summary>
        public void ScheduleEmail(int profileId, string sensor, string status, string to, string subject, string body, bool isHtml)
        {
            this.ScheduleEmail(profileId, sensor, status, to, subject, body, isHtml, ScheduledEmail.ReportMailSettings.useDefault);
        }

        /// <summary>
        /// Splits the recipients on commas and trims each one, so "a@x, b@y" queues two emails,
        /// "a@x" and "b@y", that share every other value.
        /// </summary>
        public void ScheduleEmail(int profileId, string sensor, string status, string to, string subject, string body, bool isHtml, ScheduledEmail.ReportMailSettings useMailSetings)
        {
            EmailNotifier.Log.Info((object)("EmailNotifier.ScheduleEmail: to=" + to + " subj=" + subject + " body: <skipped>"));
            string[] strArray = to.Split(',');
            // Select is lazy; each ScheduledEmail is built as the foreach reaches it and is queued
            // right away.
            foreach (ScheduledEmail email in ((IEnumerable<string>)strArray).Select<string, ScheduledEmail>((Func<string, ScheduledEmail>)(email => new ScheduledEmail()
            {
                ProfileId = profileId,
                Sensor = sensor,
                Status = status,
                To = email.Trim(),
                From = this.Settings.EmailFrom,
                Subject = subject,
                Body = body,
                IsHtml = isHtml,
                UseMailSettings = useMailSetings
            })))
                this.AddToScheduledEmails(email);
        }
    }
}
