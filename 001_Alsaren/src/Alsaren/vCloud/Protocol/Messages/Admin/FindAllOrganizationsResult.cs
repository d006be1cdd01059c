/*
 * Carries a list of organization entries under the Organizations key of a
 * FindAllOrganizationsResult message. The sender creates it empty and calls Add for each entry.
 * The receiver gets it from Convert, which checks the tag first, and then reads the entries
 * through OrganizationMessages.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllOrganizationsResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _organizationMessages;

        #endregion

        #region Public Properties

        /// <summary>
        /// Converts every stored element with OrganizationNoExpandMessage.Convert on each access,
        /// so repeated reads return separate lists.
        /// </summary>
        public IReadOnlyList<OrganizationNoExpandMessage> OrganizationMessages => _organizationMessages.Value
            .Select(OrganizationNoExpandMessage.Convert).ToList()
            .ToList();

        #endregion

        #region Constructors

        public FindAllOrganizationsResult() : base(AdminTags.FindAllOrganizationsResult)
        {
            _organizationMessages = new ListElement();
            AddMessage(AdminTags.Organizations, _organizationMessages);
        }

        public FindAllOrganizationsResult(Message message) : base(message)
        {
            _organizationMessages = GetElement<ListElement>(AdminTags.Organizations);
        }

        #endregion

        #region Public Methods 

        public void Add(OrganizationNoExpandMessage organization)
        {
            // Adds to the same list element that was registered under Organizations in the
            // constructor.
            _organizationMessages.AddMessage(organization);
        }

        public static FindAllOrganizationsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAllOrganizationsResult) return null;
            return new FindAllOrganizationsResult(message);
        }

        #endregion
    }
}
