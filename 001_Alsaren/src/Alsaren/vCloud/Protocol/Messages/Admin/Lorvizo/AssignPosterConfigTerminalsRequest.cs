/*
 * Builds and parses the request that links a set of terminals and organizations to one poster
 * configuration. The public constructor writes the configuration ID and two list elements whose
 * entries are tagged TerminalId and OrganizationId. The message-based constructor, used by
 * Convert, turns each list back into a string array by reading every entry's element as a
 * StringElement. An empty input list still produces its list element, and reading that element
 * yields an empty array.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    using System.Collections.Generic;
    using System.Linq;
    using Alsaren.IUS.Common.Transfer;
    using Alsaren.vCloud.Protocol.Messages.Common;

    /// <summary>
    /// 将指定终端ID与指定公告配置指派关联处理
    /// </summary>
    internal class AssignPosterConfigTerminalsRequest : DictionaryMessage
    {
        public string PosterConfigId;
        public IReadOnlyList<string> TerminalIds;
        public IReadOnlyList<string> OrganizationIds;

        /// <summary>
        /// Organization IDs come before terminal IDs in the parameter list, although the terminal
        /// list is written first.
        /// </summary>
        public AssignPosterConfigTerminalsRequest(string posterConfigId,
            IReadOnlyList<string> organizationIds,
            IReadOnlyList<string> terminalIds)
            : base(AdminTags.AssignTerminalsToPosterConfig)
        {
            PosterConfigId = posterConfigId;
            AddMessage(AdminTags.ID, new StringElement(posterConfigId));

            //指定的终端Id列表
            TerminalIds = terminalIds;
            var terminalIdElement = new ListElement();
            foreach (var terminalId in terminalIds)
            {
                terminalIdElement.AddMessage(AdminTags.TerminalId, new StringElement(terminalId));
            }

            AddMessage(AdminTags.TerminalIds, terminalIdElement);

            //指定的科室Id列表
            OrganizationIds = organizationIds;
            ListElement organizationIdElement = new ListElement();
            foreach (var organizationId in organizationIds)
            {
                organizationIdElement.AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
            }

            AddMessage(AdminTags.OrganizationIds, organizationIdElement);
        }

        public AssignPosterConfigTerminalsRequest(Message message) : base(message)
        {
            PosterConfigId = GetElement<StringElement>(AdminTags.ID).Value;
            // The tag of each entry is not checked; its element is cast to StringElement. For
            // example, entries "t1" and "t2" come back as the array ["t1", "t2"], in the same
            // order.
            TerminalIds = GetElement<ListElement>(AdminTags.TerminalIds).Value
                .Select(x => ((StringElement)x.Element).Value)
                .ToArray();
            OrganizationIds = GetElement<ListElement>(AdminTags.OrganizationIds).Value
                .Select(x => ((StringElement)x.Element).Value).ToArray();
        }

        public static AssignPosterConfigTerminalsRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AssignTerminalsToPosterConfig)
            {
                return null;
            }

            return new AssignPosterConfigTerminalsRequest(message);
        }
    }
}
