/*
 * Defines a result message with no fields beyond its DuplicatedNameResult tag, so its whole
 * meaning rests on that tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class DuplicatedNameResult : DictionaryMessage
    {
        public DuplicatedNameResult()
            : base(AfterSalesTags.DuplicatedNameResult)
        {
        }

        public DuplicatedNameResult(Message message)
            : base(message)
        {
        }

        public static DuplicatedNameResult Convert(Message message)
        {
            // Any message with another tag yields null.
            return message.Tag != AfterSalesTags.DuplicatedNameResult ? null : new DuplicatedNameResult(message);
        }
    }
}
