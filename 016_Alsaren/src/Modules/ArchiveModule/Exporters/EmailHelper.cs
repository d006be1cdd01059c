/*
 * Keys naming the system-setting parameters that hold the sending account and its password, the
 * SMTP server and port, the secure transport mode, the subject and body templates, and the saved
 * receiver addresses.
 */
namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// Names of the system-setting parameters that hold the mail account, server and templates.
    /// </summary>
    public static class EmailHelper
    {
        public const string ParameterKeyEmailAccount = "EmailAccount";
        public const string ParameterKeyEmailAccountPassword = "EmailAccountPassword";
        public const string ParameterKeySMTPServer = "SMTPServer";
        /// <summary>
        /// The port is a separate parameter; EmailSettings takes it as an int and the sender passes
        /// it to SmtpClient beside the server.
        /// </summary>
        public const string ParameterKeySMTPServerPort = "SMTPServerPort";
        public const string ParameterKeySecureTransportMode = "SecureTransportMode";
        public const string ParameterKeyEmailSubjectTemplate = "EmailSubjectTemplate";
        public const string ParameterKeyEmailBodyTemplate = "EmailBodyTemplate";
        public const string ParameterKeySavedEmailAddress = "SavedEmailAddress";
    }
}
