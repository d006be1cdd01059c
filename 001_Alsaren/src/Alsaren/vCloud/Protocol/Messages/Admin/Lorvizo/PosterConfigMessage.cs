/*
 * Carries one report push configuration: its id, creation time, name, service URL, timeout in
 * minutes, interface type, creator name, template name, and the organization and terminal ids it
 * applies to. The public constructor sets every property and writes each value into the message
 * under its tag. The two id collections are each written as a list element of string entries. The
 * private constructor reads the same tags back from a received Message, and Convert is the only
 * way to reach it from outside, returning null unless the tag is PosterConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 报告推送配置
    /// </summary>
    class PosterConfigMessage : DictionaryMessage
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; }

        /// <summary>
        /// 报告推送配置名
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 对接URL
        /// </summary>
        public string ServiceUrl { get; }

        /// <summary>
        /// 超时时长,单位分钟
        /// </summary>
        public int TimeOut { get; }

        /// <summary>
        /// 对接方式
        /// </summary>
        public PosterWebInterfaceType InterfaceType { get; }

        /// <summary>
        /// 创建者名
        /// </summary>
        public string CreateAdminName { get; }

        /// <summary>
        /// 适用的机构Id
        /// </summary>
        public IReadOnlyList<string> OrganizationIds { get; }

        /// <summary>
        /// 适用的终端Ids
        /// </summary>
        public IReadOnlyList<string> TerminalIds { get; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string Template { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PosterConfigMessage(string id, DateTime createTime, string name, string serviceUrl, int timeOut, PosterWebInterfaceType posterWebInterfaceType, string createAdmin, IEnumerable<string> organizationIds, IEnumerable<string> terminalIds, string template)
            : base(AdminTags.PosterConfig)
        {
            Id = id;
            CreateTime = createTime;
            Name = name;
            ServiceUrl = serviceUrl;
            InterfaceType = posterWebInterfaceType;
            CreateAdminName = createAdmin;
            TimeOut = timeOut;
            Template = template;
            AddMessage(AdminTags.ID, new StringElement(Id));
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));
            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.ServiceUrl, new StringElement(serviceUrl));
            // The enum is sent as its int value; for example, a member with value 2 travels as 2
            // and is cast back on read. An int with no named member still casts without error.
            AddMessage(AdminTags.PosterWebInterfaceType, new IntegerElement((int)posterWebInterfaceType));
            // The creator name is stored under AccountName, not under a tag of its own, and is
            // read back from that tag into CreateAdminName.
            AddMessage(AdminTags.AccountName, new StringElement(createAdmin));
            AddMessage(AdminTags.PosterTimeOut, new IntegerElement(timeOut));
            AddMessage(AdminTags.TemplateName, new StringElement(template));
            // An argument that already implements IList, such as an array, is used as is. Any
            // other sequence is materialized once with ToList, so it is not enumerated twice, once
            // for the property copy and once for the list element. A null argument throws.
            var organizationIdsTemp = organizationIds as IList<string> ?? organizationIds.ToList();
            // Copies into a new list, so the property keeps its contents if the caller later
            // changes the passed collection.
            OrganizationIds = new List<string>(organizationIdsTemp);
            var organizationIdListElement = new ListElement();
            foreach (var organizationId in organizationIdsTemp)
            {
                organizationIdListElement.AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
            }
            AddMessage(AdminTags.OrganizationIds, organizationIdListElement);

            // Terminal ids follow the same pattern as organization ids, each entry tagged
            // TerminalId inside a list under TerminalIds.
            var terminalIdsTemp = terminalIds as IList<string> ?? terminalIds.ToList();
            TerminalIds = new List<string>(terminalIdsTemp);
            var idListElement = new ListElement();
            foreach (var terminalId in terminalIdsTemp)
            {
                idListElement.AddMessage(AdminTags.TerminalId, new StringElement(terminalId));
            }
            AddMessage(AdminTags.TerminalIds, idListElement);
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        private PosterConfigMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            CreateAdminName = GetElement<StringElement>(AdminTags.AccountName).Value;
            ServiceUrl = GetElement<StringElement>(AdminTags.ServiceUrl).Value;
            InterfaceType = (PosterWebInterfaceType)GetElement<IntegerElement>(AdminTags.PosterWebInterfaceType).Value;
            TimeOut = GetElement<IntegerElement>(AdminTags.PosterTimeOut).Value;
            // Each list entry is cast to StringElement, and an entry of another element type
            // throws InvalidCastException. The child tags written on the build side are not
            // checked here.
            TerminalIds = new List<string>(GetElement<ListElement>(AdminTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            OrganizationIds = new List<string>(GetElement<ListElement>(AdminTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            Template = GetElement<StringElement>(AdminTags.TemplateName).Value;
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static PosterConfigMessage Convert(Message message)
        {
            return message.Tag != AdminTags.PosterConfig ? null : new PosterConfigMessage(message);
        }
    }
}
