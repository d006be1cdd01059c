/*
 * Turns an EmailMessage into a MailMessage and sends it through an SmtpClient built from the
 * EmailSettings' server and port. SMTP and address-format failures during the send come back as
 * EmailSendException carrying a result.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// Sends a mail, with its attached files, through the SMTP server of the settings.
    /// </summary>
    public class EmailFileSender
    {
        public static EmailFileSender CreateSender()
        {
            return new EmailFileSender();
        }

        /// <summary>
        /// Sends within timeout milliseconds; a failure is thrown as EmailSendException.
        /// </summary>
        public void Send(EmailMessage message, EmailSettings settings, int timeout)
        {
            using (var mail = new MailMessage())
            using (var client = new SmtpClient(settings.SmtpServer, settings.Port))
            {
                mail.From = new MailAddress(settings.Account);
                foreach (var address in message.To)
                {
                    mail.To.Add(address.UserName);
                }
                mail.Subject = message.Subject;
                mail.Body = message.Body;
                foreach (var file in message.Attachments)
                {
                    mail.Attachments.Add(new Attachment(file));
                }

                // Only Normal sends in plain text; SSL and TLS both just switch EnableSsl on, so
                // the sender treats them alike.
                client.EnableSsl = settings.SecureMode != EmailSecureModeEnum.Normal;
                // The account is both the From address and the credential's user name.
                client.Credentials = new NetworkCredential(settings.Account, settings.Password);
                // SmtpClient.Timeout is in milliseconds; EmailExporter passes 60 * 1000, one
                // minute.
                client.Timeout = timeout;
                try
                {
                    client.Send(mail);
                }
                catch (SmtpException ex)
                {
                    // Any SmtpException during sending maps to Fail, the inner exception kept for
                    // detail.
                    throw new EmailSendException(EmailSendResultEnum.Fail, ex);
                }
                catch (FormatException ex)
                {
                    // A FormatException thrown while sending is reported as InvalidEmailAddress.
                    throw new EmailSendException(EmailSendResultEnum.InvalidEmailAddress, ex);
                }
            }
        }
    }
}
