/*
 * Sends one message over SMTP on port 587 with SSL, authenticating with the caller's credentials
 * instead of the process's default ones.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace PribeRia
{
    public class MailSender
    {

        /// <summary>
        /// Sends email
        /// </summary>
        /// <param name="uid">Sender's username/email Outlook365</param>
        /// <param name="pwd">Sender's password Outlook365</param>
        /// <param name="sender">Sender's email</param>
        /// <param name="to">Recipient's email</param>
        /// <param name="cc">CC'd email</param>
        /// <param name="subject">Subject</param>
        /// <param name="mailMessage">Message body (HTML allowed)</param>
        public static bool SendEmail(string uid, string pwd, string sender, string to, string cc, string subject, string mailMessage)
        {
            string host = "smtp.office365.com";
            Int32 port = 587;
            bool enableSSL = true;

            SmtpClient emailClient = new SmtpClient(host);
            emailClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            emailClient.UseDefaultCredentials = false;
            emailClient.Credentials = new NetworkCredential(uid, pwd);
            emailClient.EnableSsl = enableSSL;
            emailClient.Port = port;

            MailMessage msgMail = new MailMessage(sender, to, subject, mailMessage);

            // A null cc means no copy recipient, and a non-null value is passed whole to the CC
            // collection.
            if (cc != null)
            {
                msgMail.CC.Add(cc);
            }
            // The message and the client are disposed whether or not sending throws. A send
            // failure propagates as an exception, so the true below is reached only after Send
            // returns.
            try
            {
                emailClient.Send(msgMail);
            }
            finally
            {
                msgMail.Dispose();
                emailClient.Dispose();
            }

            return true;

        }
    }
}
