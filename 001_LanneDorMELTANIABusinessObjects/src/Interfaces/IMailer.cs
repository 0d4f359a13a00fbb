/*
 * Declares sending mail either from separate string fields or from a prepared MailMessage.
 */
using System.Net.Mail;
using System.Collections.Generic;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    public interface IMailer
    {
        /// <summary>
        /// Every parameter after message is optional, with empty strings and null attachments by
        /// default.
        /// </summary>
        void SendEmail(string toEmail, string message, string subject = "", string fromEmail = "",
            string fromName = "", string toName = "", string ccEmail = "", string bccEmail = "",
            List<string> attachments = null);
        void SendEmail(MailMessage mailMessage);
    }
}
