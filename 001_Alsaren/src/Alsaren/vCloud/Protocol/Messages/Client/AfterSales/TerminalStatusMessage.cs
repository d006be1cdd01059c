/*
 * Pairs a terminal id with its after-sales state under the TerminalStatusMessage tag, with the
 * state sent as an integer element.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class TerminalStatusMessage : DictionaryMessage
    {
        public string TerminalId { get; }
        public TerminalAfterSalesState TerminalState { get; }
        public TerminalStatusMessage(string terminalId, TerminalAfterSalesState state)
            : base(AfterSalesTags.TerminalStatusMessage)
        {
            TerminalId = terminalId;
            TerminalState = state;
            AddMessage(AfterSalesTags.TerminalId, new StringElement(terminalId));
            // The enum is written as its int value. On reading, the cast back accepts any integer,
            // so a number with no named state is kept as it is; for example, 7 becomes
            // (TerminalAfterSalesState)7.
            AddMessage(AfterSalesTags.TerminalState, new IntegerElement((int)state));
        }

        private TerminalStatusMessage(Message message)
            : base(message)
        {
            TerminalId = GetElement<StringElement>(AfterSalesTags.TerminalId).Value;
            TerminalState = (TerminalAfterSalesState)GetElement<IntegerElement>(AfterSalesTags.TerminalState).Value;
        }

        /// <summary>
        /// Returns null for other tags; only a TerminalStatusMessage reaches the private
        /// constructor.
        /// </summary>
        public static TerminalStatusMessage Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.TerminalStatusMessage)
            {
                return null;
            }

            return new TerminalStatusMessage(message);
        }
    }
}
