/*
 * Builds and parses the admin request that creates a poster configuration: name, service URL,
 * timeout, web interface type, creating admin id and template name. The public constructor stores
 * each value and writes it as a tagged element, sending the interface type as its integer value.
 * Convert accepts only the NewPosterConfig tag and the private constructor reads each tag back
 * into the read-only properties.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class NewPosterConfigRequest : DictionaryMessage
    {
        public string Name { get; }
        public string ServiceUrl { get; }
        public int TimeOut { get; }
        public PosterWebInterfaceType InterfaceType { get; }
        public string CreateAdminId { get; }
        public string Template { get; }
        /// <summary>
        /// The createAdmin parameter is exposed as CreateAdminId and written under the AdminId tag.
        /// </summary>
        public NewPosterConfigRequest(string name, string serviceUrl, int timeOut, PosterWebInterfaceType posterWebInterfaceType, string createAdmin, string template) : base(AdminTags.NewPosterConfig)
        {
            Name = name;
            ServiceUrl = serviceUrl;
            InterfaceType = posterWebInterfaceType;
            CreateAdminId = createAdmin;
            TimeOut = timeOut;
            Template = template;

            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.ServiceUrl, new StringElement(serviceUrl));
            AddMessage(AdminTags.PosterWebInterfaceType, new IntegerElement((int)posterWebInterfaceType));
            AddMessage(AdminTags.AdminId, new StringElement(createAdmin));
            AddMessage(AdminTags.PosterTimeOut, new IntegerElement(timeOut));
            AddMessage(AdminTags.TemplateName, new StringElement(template));
        }

        private NewPosterConfigRequest(Message message) : base(message)
        {
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            CreateAdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            ServiceUrl = GetElement<StringElement>(AdminTags.ServiceUrl).Value;
            // The int is cast without a check, so a value with no matching PosterWebInterfaceType
            // member still decodes without an error.
            InterfaceType = (PosterWebInterfaceType) GetElement<IntegerElement>(AdminTags.PosterWebInterfaceType).Value;
            TimeOut = GetElement<IntegerElement>(AdminTags.PosterTimeOut).Value;
            Template = GetElement<StringElement>(AdminTags.TemplateName).Value;
        }

        public static NewPosterConfigRequest Convert(Message message)
        {
            // Other tags give null, and only this method can reach the private decoding
            // constructor.
            if (message.Tag != AdminTags.NewPosterConfig)
            {
                return null;
            }

            return new NewPosterConfigRequest(message);
        }
    }
}
