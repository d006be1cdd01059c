/*
 * Signals by its tag alone, AccountTags.VisitorAccountHasBeenUserd, with no elements. The public
 * constructor builds it for sending, and Convert wraps a received Message again through the
 * private constructor, or returns null when the tag differs.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class VisitorAccountHasBeenUserd : DictionaryMessage
    {
        public VisitorAccountHasBeenUserd()
            : base(AccountTags.VisitorAccountHasBeenUserd)
        {

        }

        VisitorAccountHasBeenUserd(Message message)
            : base(message)
        {

        }

        public static VisitorAccountHasBeenUserd Convert(Message message)
        {
            if (message.Tag == AccountTags.VisitorAccountHasBeenUserd)
            {
                return new VisitorAccountHasBeenUserd(message);
            }

            return null;
        }
    }
}
