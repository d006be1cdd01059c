/*
 * Wraps a logoff status as an integer element in a LogoffResult message and turns it back into the
 * enum on receipt.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Login
{
    internal class LogoffResult : DictionaryMessage
    {
        public LogoffStatus Status { get; }

        public LogoffResult(LogoffStatus status)
            : base(LoginTags.LogoffResult)
        {
            Status = status;
            var statue = new IntegerElement((int)Status);
            AddMessage(LoginTags.LogoffStatus, statue);
        }

        /// <summary>
        /// The cast back to LogoffStatus does not check the integer, so an unknown code yields an
        /// enum value with no name.
        /// </summary>
        protected LogoffResult(Message message)
            : base(message)
        {
            Status = (LogoffStatus)GetElement<IntegerElement>(LoginTags.LogoffStatus).Value;
        }

        public static LogoffResult Convert(Message message)
        {
            if (message.Tag != LoginTags.LogoffResult)
            {
                return null;
            }
            return new LogoffResult(message);
        }
    }
}
