/*
 * Sends one parameter byte array to a list of terminals under the RemoteControlRequest tag. The
 * bytes are wrapped in a ByteBuffer inside a BufferElement, and each terminal id becomes a
 * TerminalId entry in one ListElement stored under TerminalIds.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class RemoteControlRequest : DictionaryMessage
    {
        public byte[] Parameters { get; }
        public IReadOnlyList<string> TerminalIds { get; }

        public RemoteControlRequest(string[] terminalIds, byte[] parameters)
            : base(AfterSalesTags.RemoteControlRequest)
        {
            // Parameters is the caller's own array, while TerminalIds is a copy. A null
            // terminalIds throws ArgumentNullException at the list copy, after the Parameters
            // element has already been added.
            Parameters = parameters;
            AddMessage(AfterSalesTags.Parameters, new BufferElement(new ByteBuffer(parameters)));
            TerminalIds = new List<string>(terminalIds);

            var terminalListElement = new ListElement();
            foreach (var id in terminalIds)
            {
                terminalListElement.AddMessage(AfterSalesTags.TerminalId, new StringElement(id));
            }
            AddMessage(AfterSalesTags.TerminalIds, terminalListElement);
        }

        public RemoteControlRequest(Message message)
            : base(message)
        {
            Parameters = GetElement<BufferElement>(AfterSalesTags.Parameters).Value.GetBytes();
            // Each entry must hold a StringElement, otherwise the cast throws
            // InvalidCastException.
            TerminalIds = new List<string>(GetElement<ListElement>(AfterSalesTags.TerminalIds).Value
                .Select(x => ((StringElement) x.Element).Value).ToArray());
        }

        public static RemoteControlRequest Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.RemoteControlRequest)
            {
                return null;
            }


            return new RemoteControlRequest(message);
        }
    }
}
