/*
 * Returns a remark name and its id under AccountTags.GetRemarkInfoResult. The values are written
 * under RemarkName and RemarkId and read back by the Message constructor, and Convert returns null
 * for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class GetRemarkInfoResult : DictionaryMessage
    {
        /// <summary>
        /// Both properties can be set, but the elements written at construction keep the original
        /// values, so later assignments don't reach the message.
        /// </summary>
        public string RemarkName { get; set; }
        public string Id { get; set; }

        public GetRemarkInfoResult(string id, string remarkName) : base(AccountTags.GetRemarkInfoResult)
        {
            Id = id;
            RemarkName = remarkName;

            AddMessage(AccountTags.RemarkName, new StringElement(RemarkName));
            AddMessage(AccountTags.RemarkId, new StringElement(Id));
        }

        public GetRemarkInfoResult(Message message) : base(message)
        {
            RemarkName = GetElement<StringElement>(AccountTags.RemarkName).Value;
            Id = GetElement<StringElement>(AccountTags.RemarkId).Value;
        }

        public static GetRemarkInfoResult Convert(Message message)
        {
            if (message.Tag != AccountTags.GetRemarkInfoResult)
            {
                return null;
            }

            return new GetRemarkInfoResult(message);
        }
    }
}
