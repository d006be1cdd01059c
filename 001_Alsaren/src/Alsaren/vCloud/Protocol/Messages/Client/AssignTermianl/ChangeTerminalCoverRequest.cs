/*
 * Carries a request to change a terminal's cover to the file given by a file token. It writes the
 * two strings under their AssignTerminalTags keys and reads them back through Convert.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class ChangeTerminalCoverRequest : DictionaryMessage
    {
        public string FileToken { get; }

        public string TerminalId { get; }

        /// <summary>
        /// Both values are stored under their own keys, so the order in which FileToken and
        /// TerminalId are added does not affect reading them back.
        /// </summary>
        public ChangeTerminalCoverRequest(string terminalId, string fileToken) : base(AssignTerminalTags.ChangeTerminalCoverRequest)
        {
            FileToken = fileToken;
            AddMessage(AssignTerminalTags.FileToken, new StringElement(FileToken));

            TerminalId = terminalId;
            AddMessage(AssignTerminalTags.TerminalId, new StringElement(TerminalId));
        }

        private ChangeTerminalCoverRequest(Message message) : base(message)
        {
            FileToken = GetElement<StringElement>(AssignTerminalTags.FileToken).Value;
            TerminalId = GetElement<StringElement>(AssignTerminalTags.TerminalId).Value;
        }

        public static ChangeTerminalCoverRequest Convert(Message message)
        {
            // The try covers both the tag check and the element reads. A null or malformed message
            // is logged and yields null instead of throwing, while a wrong tag returns null
            // without logging.
            try
            {
                if (message.Tag != AssignTerminalTags.ChangeTerminalCoverRequest)
                {
                    return null;
                }
                return new ChangeTerminalCoverRequest(message);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"The message is not a {nameof(ChangeTerminalCoverRequest)}, error:{ex}");
            }
            return null;
        }
    }
}
