/*
 * Asks for the remark one user keeps for another. The source and target user ids are written under
 * AccountTags.SourceUserId and TargetUserId with the GetRemarkInfoRequest tag. The Message
 * constructor reads both back, and Convert uses it only when the tag matches, returning null
 * otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class GetRemarkInfoRequest : DictionaryMessage
    {
        public string SourceUserId { get; }
        public string TargetUserId { get; }

        public GetRemarkInfoRequest(string sourceUserId, string targetUserId)
            : base(AccountTags.GetRemarkInfoRequest)
        {
            SourceUserId = sourceUserId;
            TargetUserId = targetUserId;
            AddMessage(AccountTags.SourceUserId, new StringElement(SourceUserId));
            AddMessage(AccountTags.TargetUserId, new StringElement(TargetUserId));
        }

        /// <summary>
        /// This constructor is public, so calling it directly skips the tag check that Convert
        /// performs.
        /// </summary>
        public GetRemarkInfoRequest(Message message)
            : base(message)
        {
            SourceUserId = GetElement<StringElement>(AccountTags.SourceUserId).Value;
            TargetUserId = GetElement<StringElement>(AccountTags.TargetUserId).Value;
        }

        public static GetRemarkInfoRequest Convert(Message message)
        {
            if (message.Tag != AccountTags.GetRemarkInfoRequest)
            {
                return null;
            }

            return new GetRemarkInfoRequest(message);
        }
    }
}
