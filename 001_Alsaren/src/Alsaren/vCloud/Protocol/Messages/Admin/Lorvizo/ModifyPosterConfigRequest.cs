/*
 * Builds and parses the admin message that changes a poster configuration: its id, name, service
 * URL, timeout, web interface type and template name. The public constructor stores the values and
 * writes each one as a tagged element, and the interface type travels as its integer value.
 * Convert accepts only messages tagged ModifyPosterConfig and hands them to the private
 * constructor, which reads every tag back into the read-only properties.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class ModifyPosterConfigRequest : DictionaryMessage
    {
        public string Id { get; }
        public string Name { get; }
        public string ServiceUrl { get; }
        public int TimeOut { get; }
        public PosterWebInterfaceType InterfaceType { get; }
        public string Template { get; }
        public ModifyPosterConfigRequest(string id, string name, string serviceUrl, int timeOut, PosterWebInterfaceType posterWebInterfaceType, string template) : base(AdminTags.ModifyPosterConfig)
        {
            Id = id;
            Name = name;
            ServiceUrl = serviceUrl;
            InterfaceType = posterWebInterfaceType;
            TimeOut = timeOut;
            Template = template;

            AddMessage(AdminTags.ID, new StringElement(id));
            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.ServiceUrl, new StringElement(serviceUrl));
            // The enum goes on the wire as its underlying int, so renumbering
            // PosterWebInterfaceType members changes what the receiver decodes.
            AddMessage(AdminTags.PosterWebInterfaceType, new IntegerElement((int)posterWebInterfaceType));
            AddMessage(AdminTags.PosterTimeOut, new IntegerElement(timeOut));
            AddMessage(AdminTags.TemplateName, new StringElement(template));
        }

        private ModifyPosterConfigRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            ServiceUrl = GetElement<StringElement>(AdminTags.ServiceUrl).Value;
            // Casting an int to an enum does not check it, so an integer that matches no member
            // still yields an InterfaceType value without an error.
            InterfaceType = (PosterWebInterfaceType)GetElement<IntegerElement>(AdminTags.PosterWebInterfaceType).Value;
            TimeOut = GetElement<IntegerElement>(AdminTags.PosterTimeOut).Value;
            Template = GetElement<StringElement>(AdminTags.TemplateName).Value;
        }

        public static ModifyPosterConfigRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.ModifyPosterConfig)
            {
                return null;
            }

            return new ModifyPosterConfigRequest(message);
        }
    }
}
