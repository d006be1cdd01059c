/*
 * Mutable contact entry combining an id, a name, any number of phone numbers, a friend flag and a
 * user address that may be unset.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ContactInfo
    {
        public string ContactId { get; set; }
        public string ContactName { get; set; }

        public IEnumerable<string> PhoneList { get; set; }
        public bool IsFriend { get; set; }

        public LocalUserAddress UserAddress { get; set; }
    }
}
