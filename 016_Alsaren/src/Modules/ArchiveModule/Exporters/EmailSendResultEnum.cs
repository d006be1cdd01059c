using System;

namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// How sending a mail ended.
    /// </summary>
    public enum EmailSendResultEnum
    {
        Success,
        Fail,
        NetworkDown,
        InvalidEmailAddress,
        DataMessingOrWrong,
        PortInvalid
    }

    /// <summary>
    /// Thrown by the sender with the result the failure stands for.
    /// </summary>
    public class EmailSendException : Exception
    {
        public EmailSendException(EmailSendResultEnum result, Exception inner)
            : base(result.ToString(), inner)
        {
            Result = result;
        }

        public EmailSendResultEnum Result { get; private set; }
    }
}
