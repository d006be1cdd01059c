/*
 * A reply carrying the id assigned to a newly created terminal. The id is written under
 * AdminTags.TerminalId and read back by the Message constructor. Convert returns null unless the
 * tag is AdminTags.NewTerminalResult.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class NewTerminalResult : DictionaryMessage
    {
        /// <summary>
        /// The setter changes only this property; the StringElement created in the constructor
        /// keeps the string it was given then.
        /// </summary>
        public string TerminalId { get; set; }

        public NewTerminalResult(string terminalId)
            : base(AdminTags.NewTerminalResult)
        {
            TerminalId = terminalId;

            AddMessage(AdminTags.TerminalId, new StringElement(TerminalId));
        }

        public NewTerminalResult(Message message) : base(message)
        {
            TerminalId = GetElement<StringElement>(AdminTags.TerminalId).Value;
        }

        public static NewTerminalResult Convert(Message message)
        {
            if (message.Tag != AdminTags.NewTerminalResult) return null;
            return new NewTerminalResult(message);
        }
    }
}
