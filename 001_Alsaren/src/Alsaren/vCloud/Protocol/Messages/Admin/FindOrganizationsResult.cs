/*
 * Returns one page of organization messages together with a total count. The sender passes the
 * count to the constructor, registers an empty list, then appends organizations through Add. The
 * receiver binds the list element and the count from the incoming message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindOrganizationsResult : DictionaryMessage
    {
        readonly ListElement _organizations;
        /// <summary>
        /// Set only from the constructor argument and never derived from the list, so a result
        /// built with 120 and given 20 Adds reports 20 organizations but TotalCount 120.
        /// </summary>
        public int TotalCount { get; }
        /// <summary>
        /// Converts every element on each access and returns a new list, so repeated reads repeat
        /// the work.
        /// </summary>
        public IReadOnlyList<OrganizationMessage> Organizations =>
            new List<OrganizationMessage>(_organizations.Value.Select(OrganizationMessage.Convert).ToList());

        /// <summary>
        /// The list is registered before the count, and both entries exist from construction
        /// onward, even when nothing is added.
        /// </summary>
        public FindOrganizationsResult(int totalCount)
            : base(AdminTags.FindOrganizationsResult)
        {
            _organizations = new ListElement();
            AddMessage(AdminTags.Organizations, _organizations);
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }
        FindOrganizationsResult(Message message)
            : base(message)
        {
            _organizations = GetElement<ListElement>(AdminTags.Organizations);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }
        public void Add(OrganizationMessage organizationMessage)
        {
            _organizations.AddMessage(organizationMessage);
        }
        public static FindOrganizationsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindOrganizationsResult) return null;
            return new FindOrganizationsResult(message);
        }
    }
}
