/*
 * Builds and decodes a request tagged RemoveTerminalRequest that holds terminal ids. They are
 * written as TerminalId-tagged string entries inside a list under TerminalIds, and recovered from
 * that list by Convert's private constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class RemoveTerminalRequest : DictionaryMessage
    {
        public IReadOnlyList<string> Ids { get; }

        public RemoveTerminalRequest(string[] terminalIds)
            : base(AdminTags.RemoveTerminalRequest)
        {
            Ids = new List<string>(terminalIds);
            var terminalIdsMessage = new ListElement();
            foreach (string a in terminalIds)
            {
                terminalIdsMessage.AddMessage(AdminTags.TerminalId, new StringElement(a));
            }
            this.AddMessage(AdminTags.TerminalIds, terminalIdsMessage);
        }

        RemoveTerminalRequest(Message message)
            : base(message)
        {
            // Each entry's element is cast to StringElement, so an entry of any other element type
            // throws InvalidCastException during decoding.
            Ids = new List<string>(GetElement<ListElement>(AdminTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static RemoveTerminalRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.RemoveTerminalRequest)
            {
                return null;
            }
            return new RemoveTerminalRequest(message);
        }
    }
}
