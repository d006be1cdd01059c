/*
 * Signals by its tag alone, AccountTags.OriginalPasswordErrorResult, with no elements. The public
 * constructor builds it for sending, and Convert wraps a received Message again through the
 * private constructor, or returns null for another tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class OriginalPasswordErrorResult : DictionaryMessage
    {
        public OriginalPasswordErrorResult()
            : base(AccountTags.OriginalPasswordErrorResult)
        {
        }

        OriginalPasswordErrorResult(Message message)
            : base(message)
        {
        }

        public static OriginalPasswordErrorResult Convert(Message message)
        {
            if (message.Tag != AccountTags.OriginalPasswordErrorResult)
            {
                return null;
            }

            return new OriginalPasswordErrorResult(message);
        }
    }
}
