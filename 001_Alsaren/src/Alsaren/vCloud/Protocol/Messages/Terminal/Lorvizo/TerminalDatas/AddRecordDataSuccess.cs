/*
 * Represents an add-terminal-data success reply carrying a terminal data id, built from an id for
 * sending or from a received message.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo.TerminalDatas
{
    public class AddRecordDataSuccess : DictionaryMessage
    {
        public string TerminalDataId { get; }

        public AddRecordDataSuccess(string terminalDataId) : base(TerminalTags.AddTerminalDataSuccess)
        {
            TerminalDataId = terminalDataId;
            // The id also goes into the message under its tag, since the property itself is not
            // sent.
            this.AddMessage(TerminalTags.TerminalDataId, new StringElement(terminalDataId));
        }

        public AddRecordDataSuccess(Message message) : base(message)
        {
            TerminalDataId = this.GetElement<StringElement>(TerminalTags.TerminalDataId).Value;
        }

        public static AddRecordDataSuccess Convert(Message message)
        {
            if (message.Tag == TerminalTags.AddTerminalDataSuccess)
            {
                return new AddRecordDataSuccess(message);
            }

            // Any other tag gives null, so callers must check the result.
            return null;
        }
    }
}
