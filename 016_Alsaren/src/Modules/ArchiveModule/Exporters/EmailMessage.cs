using System.Collections.Generic;

namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// A mail to send: subject, body, receivers and the files attached to it.
    /// </summary>
    public class EmailMessage
    {
        public EmailMessage(string subject, string body)
        {
            Subject = subject;
            Body = body;
            To = new List<EmailAddress>();
            Attachments = new List<string>();
        }

        public string Subject { get; private set; }

        public string Body { get; private set; }

        public List<EmailAddress> To { get; private set; }

        /// <summary>
        /// Paths of the files sent with the mail.
        /// </summary>
        public List<string> Attachments { get; private set; }
    }
}
