/*
 * Read-only bundle of the SMTP server, port, account, password and secure mode, fixed in the
 * constructor and read by EmailFileSender.Send on each send.
 */
namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// EmailFileSender only tells Normal apart from the rest: SSL and TLS both enable SSL on the
    /// client.
    /// </summary>
    public enum EmailSecureModeEnum
    {
        Normal,
        SSL,
        TLS
    }

    /// <summary>
    /// The outgoing mail server and the account that sends through it.
    /// </summary>
    public class EmailSettings
    {
        public EmailSettings(string smtpServer, string account, string password, EmailSecureModeEnum secureMode, int port)
        {
            SmtpServer = smtpServer;
            Account = account;
            Password = password;
            SecureMode = secureMode;
            Port = port;
        }

        public string SmtpServer { get; private set; }

        public string Account { get; private set; }

        public string Password { get; private set; }

        public EmailSecureModeEnum SecureMode { get; private set; }

        public int Port { get; private set; }
    }
}
