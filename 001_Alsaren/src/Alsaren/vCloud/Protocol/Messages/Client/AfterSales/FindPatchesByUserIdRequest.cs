/*
 * Requests the patches for a user id, filtered by a keyword. Both strings go out under AfterSales
 * tags and are read back by the private constructor, which is reached only through Convert after
 * it checks the FindPatchesRequest tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class FindPatchesByUserIdRequest : DictionaryMessage
    {
        public string UserId { get; }

        public string Keyword { get; }

        public FindPatchesByUserIdRequest(string userId, string keyword)
            : base(AfterSalesTags.FindPatchesRequest)
        {
            this.UserId = userId;
            this.AddMessage(AfterSalesTags.UserId, (IElement)new StringElement(userId));
            this.Keyword = keyword;
            this.AddMessage(AfterSalesTags.Keyword, (IElement)new StringElement(keyword));
        }

        /// <summary>
        /// Private, so a received message can become this type only through Convert.
        /// </summary>
        private FindPatchesByUserIdRequest(Message message)
            : base(message)
        {
            this.UserId = this.GetElement<StringElement>(AfterSalesTags.UserId).Value;
            this.Keyword = this.GetElement<StringElement>(AfterSalesTags.Keyword).Value;
        }

        public static FindPatchesByUserIdRequest Convert(Message message)
        {
            return message.Tag != AfterSalesTags.FindPatchesRequest ? null : new FindPatchesByUserIdRequest(message);
        }
    }
}
