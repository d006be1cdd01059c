/*
 * Signals its case by its tag alone: neither constructor adds or reads any element. Convert
 * returns null for other tags, and the reading constructor is public.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    internal class DuplicatedGroupNameResult : DictionaryMessage
    {
        #region Constructor

        public DuplicatedGroupNameResult()
            : base(AddressBookTags.DuplicatedGroupName)
        {
        }

        public DuplicatedGroupNameResult(Message message)
            : base(message)
        {
        }
        #endregion
        public static DuplicatedGroupNameResult Convert(Message message)
        {
            if (message.Tag != AddressBookTags.DuplicatedGroupName)
                return null;
            return new DuplicatedGroupNameResult(message);
        }
    }
}
