/*
 * Sends an edited terminal as one embedded TerminalMessage in a message tagged
 * AdminTags.ModifyTerminal; the reading constructor takes it back from the sub-message under
 * AdminTags.TerminalMessage.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ModifyTerminalRequest : DictionaryMessage
    {
        public TerminalMessage Terminal { get; private set; }

        public ModifyTerminalRequest(string id, string description, string name, string serialNumber, string model, string orgId, bool supportLive)
            : base(AdminTags.ModifyTerminal)
        {
            // The timestamp argument is read from the clock at construction, and the eighth
            // argument is always an empty string for this request.
            Terminal = new TerminalMessage(id, description, DateTime.UtcNow.ToUniversalTime(), name, serialNumber, model, orgId, string.Empty, supportLive);
            AddMessage(Terminal);
        }

        public ModifyTerminalRequest(Message message) : base(message)
        {
            Terminal = TerminalMessage.Convert(GetMessage(AdminTags.TerminalMessage));
        }

        public new static ModifyTerminalRequest Convert(Message message)
        {
            return (message.Tag != AdminTags.ModifyTerminal) ? null : new ModifyTerminalRequest(message);
        }
    }
}
