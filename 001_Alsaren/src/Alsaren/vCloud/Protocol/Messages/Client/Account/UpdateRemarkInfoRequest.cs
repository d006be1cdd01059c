/*
 * Asks to change a remark name: the id and the new name are written under AccountTags.RemarkId and
 * RemarkName with the UpdateRemarkInfoRequest tag. The private Message constructor reads both
 * back, and Convert returns null unless the tag matches.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    class UpdateRemarkInfoRequest : DictionaryMessage
    {
        public string Id { get; }
        public string RemarkName { get; }

        public UpdateRemarkInfoRequest(string id, string remarkName) : base(AccountTags.UpdateRemarkInfoRequest)
        {
            Id = id;
            RemarkName = remarkName;

            // Uses the same RemarkId and RemarkName tags as GetRemarkInfoResult, so both messages
            // encode the pair the same way.
            AddMessage(AccountTags.RemarkId, new StringElement(Id));
            AddMessage(AccountTags.RemarkName, new StringElement(RemarkName));
        }
        UpdateRemarkInfoRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AccountTags.RemarkId).Value;
            RemarkName = GetElement<StringElement>(AccountTags.RemarkName).Value;
        }

        public static UpdateRemarkInfoRequest Convert(Message message)
        {
            if (message.Tag != AccountTags.UpdateRemarkInfoRequest)
                return null;

            return new UpdateRemarkInfoRequest(message);
        }
    }
}
