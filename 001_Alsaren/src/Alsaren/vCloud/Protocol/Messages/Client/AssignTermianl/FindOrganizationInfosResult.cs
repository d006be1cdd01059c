/*
 * Carries a list of organization records, each an OrganBaseInfoMessage, as one ListElement under
 * AssignTerminalTags.OrganizationInfos. Sending builds that list from the given items. Receiving
 * converts each list entry back with OrganBaseInfoMessage.Convert into an array.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class FindOrganizationInfosResult : DictionaryMessage
    {
        public IReadOnlyList<OrganBaseInfoMessage> OrganizationInfos { get; }

        public FindOrganizationInfosResult(IEnumerable<OrganBaseInfoMessage> organizationInfos) : base(AssignTerminalTags.FindOrganizationInfosResult)
        {
            // A null argument is treated as an empty list, so the message always carries the
            // OrganizationInfos element, possibly with zero items.
            if (organizationInfos == null)
            {
                organizationInfos = new List<OrganBaseInfoMessage>();
            }

            // Materialising once means the sequence is enumerated a single time, so the property
            // and the element hold the same items. For three records, both have three entries.
            var organizationInfosList = organizationInfos.ToList();
            var organizationInfosValue = new ListElement();
            foreach (var item in organizationInfosList)
            {
                organizationInfosValue.AddMessage(item);
            }

            OrganizationInfos = organizationInfosList;
            AddMessage(AssignTerminalTags.OrganizationInfos, organizationInfosValue);
        }

        private FindOrganizationInfosResult(Message message) : base(message)
        {
            OrganizationInfos = GetElement<ListElement>(AssignTerminalTags.OrganizationInfos).Value.Select(OrganBaseInfoMessage.Convert).ToArray();
        }

        public static FindOrganizationInfosResult Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.FindOrganizationInfosResult)
            {
                return null;
            }

            return new FindOrganizationInfosResult(message);
        }
    }
}
