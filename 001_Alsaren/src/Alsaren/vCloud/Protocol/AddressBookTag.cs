/*
 * Builds MessageTags from AddressBookTagId values, passing the enum's integer value and name to
 * the base.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    internal class AddressBookTag:MessageTag
    {
        public AddressBookTag(AddressBookTagId id,TransferType type) : 
            base((int)id,id.ToString(),type)
        {
        }
    }
}
