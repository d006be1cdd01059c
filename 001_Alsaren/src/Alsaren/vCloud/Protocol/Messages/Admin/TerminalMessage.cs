/*
 * Carries one terminal's identifying and descriptive fields, its owning organization, a creation
 * time and a live-support flag as a message tagged TerminalMessage. The public constructor stores
 * each argument in a property and writes it as a typed element: string, DateTimeElement or
 * BoolElement. Convert checks the tag, and the private constructor reads each element back by the
 * same tag and type.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class TerminalMessage : DictionaryMessage
    {
        /// <summary>
        /// Id has a setter, but the TerminalId element is built from its value during construction,
        /// so reassigning Id later does not change the encoded message.
        /// </summary>
        public string Id { get; set; }
        public string Description { get; }
        public DateTime CreateTime { get; }
        public string Name { get; }
        public string SerialNumber { get; }
        public string Model { get; }
        public string OrganizationId { get; }
        public string OrganizationName { get;  }
        public bool SupportLive { get; }

        /// <summary>
        /// Arguments are positional and seven of the nine are strings, so swapping two string
        /// arguments still compiles but fills the wrong fields.
        /// </summary>
        public TerminalMessage(string id,string description,DateTime createTime,string name,string serialNumber,string model,string organizationId,string organizationName,bool supportLive)
            : base(AdminTags.TerminalMessage)
        {
            Id = id;
            Description = description;
            CreateTime = createTime;
            Name = name;
            SerialNumber = serialNumber;
            Model = model;
            OrganizationId = organizationId;
            OrganizationName = organizationName;
            SupportLive = supportLive;
            // Id and Description use the terminal-specific tags TerminalId and
            // TerminalDescription, not ID and ApplyDescription as in the other info messages.
            AddMessage(AdminTags.TerminalId, new StringElement(Id));
            AddMessage(AdminTags.TerminalDescription, new StringElement(Description));
            AddMessage(AdminTags.CreateTime,new DateTimeElement(CreateTime));
            AddMessage(AdminTags.Name, new StringElement(name));
            AddMessage(AdminTags.SerialNumber, new StringElement(SerialNumber));
            AddMessage(AdminTags.Model, new StringElement(Model));
            AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
            AddMessage(AdminTags.OrganizationName, new StringElement(organizationName));
            AddMessage(AdminTags.SupportLive, new BoolElement(supportLive));
        }

        TerminalMessage(Message message)
            : base(message)
        {
            this.Id = GetElement<StringElement>(AdminTags.TerminalId).Value;
            this.Description = GetElement<StringElement>(AdminTags.TerminalDescription).Value;
            // GetElement must be asked for the same element type the constructor wrote. CreateTime
            // is a DateTimeElement and SupportLive a BoolElement.
            this.CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            this.Name = GetElement<StringElement>(AdminTags.Name).Value;
            this.SerialNumber = GetElement<StringElement>(AdminTags.SerialNumber).Value;
            this.Model = GetElement<StringElement>(AdminTags.Model).Value;
            this.OrganizationId = GetElement<StringElement>(AdminTags.OrganizationId).Value;
            this.OrganizationName = GetElement<StringElement>(AdminTags.OrganizationName).Value;
            this.SupportLive = GetElement<BoolElement>(AdminTags.SupportLive).Value;
        }

        public static TerminalMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.TerminalMessage)
            {
                return null;
            }
            return new TerminalMessage(message);
        }
    }
}
