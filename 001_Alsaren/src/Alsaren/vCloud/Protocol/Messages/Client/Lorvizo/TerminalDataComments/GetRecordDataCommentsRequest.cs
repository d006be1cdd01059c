/*
 * Requests the comments on one terminal data item for a given user: the data id and the account id
 * are written as string entries and read back from the same LorvizoTags keys when Convert
 * recognises GetTerminalDataComments.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDataComments
{
    internal class GetRecordDataCommentsRequest:DictionaryMessage
    {
        public string TerminalDataId { get; }
        public string UserId { get; }

        /// <summary>
        /// The data id comes first and the user id second, the reverse of the argument order in
        /// AddRecordDataCommentRequest.
        /// </summary>
        public GetRecordDataCommentsRequest(string terminalDataId, string userId):base(LorvizoTags.GetTerminalDataComments)
        {
            TerminalDataId = terminalDataId;
            AddMessage(LorvizoTags.TerminalDataId, new StringElement(terminalDataId));
            UserId = userId;
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        protected GetRecordDataCommentsRequest(Message message):base(message)
        {
            TerminalDataId = GetElement<StringElement>(LorvizoTags.TerminalDataId).Value;
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        public static new GetRecordDataCommentsRequest Convert(Message message)
        {
            if (message.Tag == LorvizoTags.GetTerminalDataComments)
            {
                return new GetRecordDataCommentsRequest(message);
            }
            return null;
        }
    }
}
