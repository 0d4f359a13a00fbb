/*
 * Sends HTML mail either through an SMTP server or into a pickup directory. The string overload of
 * SendEmail builds a MailMessage and passes it to the MailMessage overload. A fresh SmtpClient is
 * set up from the stored settings on every send.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Sends HTML mail with the SMTP settings of AppSetting.SmtpSetting.
    /// </summary>
    public class MailerBO : IMailer
    {
        private readonly SmtpSetting setting;

        public MailerBO(AppSetting appSetting)
        {
            // Falls back to a default SmtpSetting when appSetting or its SmtpSetting is null, so
            // later reads of setting never hit null.
            setting = appSetting?.SmtpSetting ?? new SmtpSetting();
        }

        public void SendEmail(string toEmail, string message, string subject = "", string fromEmail = "",
            string fromName = "", string toName = "", string ccEmail = "", string bccEmail = "",
            List<string> attachments = null)
        {
            // An empty fromEmail or fromName takes the configured sender. Disposing the message
            // after sending releases open attachment files.
            using var mailMessage = new MailMessage
            {
                From = new MailAddress(string.IsNullOrEmpty(fromEmail) ? setting.FromEmail : fromEmail, string.IsNullOrEmpty(fromName) ? setting.FromName : fromName),
                Subject = subject,
                Body = message,
                IsBodyHtml = true,
            };
            // MailAddress throws on a null, empty or malformed toEmail.
            mailMessage.To.Add(new MailAddress(toEmail, toName));
            if (!string.IsNullOrEmpty(ccEmail))
            {
                // The string form of Add accepts several addresses separated by commas.
                mailMessage.CC.Add(ccEmail);
            }

            if (!string.IsNullOrEmpty(bccEmail))
            {
                mailMessage.Bcc.Add(bccEmail);
            }

            // A null list means no attachments. Each entry is a file path that Attachment opens
            // from disk.
            foreach (string attachment in attachments ?? new List<string>())
            {
                mailMessage.Attachments.Add(new Attachment(attachment));
            }

            SendEmail(mailMessage);
        }

        public void SendEmail(MailMessage mailMessage)
        {
            using var client = new SmtpClient();
            // A configured pickup directory takes precedence: the message is written there as a
            // file, and host, port, SSL and credentials are ignored.
            if (!string.IsNullOrEmpty(setting.PickupDirectory))
            {
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = setting.PickupDirectory;
            }
            else
            {
                client.Host = setting.Host;
                client.Port = setting.Port;
                client.EnableSsl = setting.EnableSsl;
                // Without a user name no credentials are set.
                if (!string.IsNullOrEmpty(setting.UserName))
                {
                    client.Credentials = new NetworkCredential(setting.UserName, setting.Password);
                }
            }

            // Delivery failures propagate to the caller.
            client.Send(mailMessage);
        }
    }
}
